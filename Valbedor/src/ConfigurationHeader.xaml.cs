/*
 * Shows a title in a Xamarin.Forms header: setting TitleText fires a change callback that copies
 * the new string into the XAML-defined ConfigurationLabel.
 */
using Xamarin.Forms;

namespace Valbedor
{
	public partial class ConfigurationHeader : ContentView
	{
		/// <summary>
		/// The callback runs only when the value changes, so the label stays blank until TitleText
		/// is first set.
		/// </summary>
		public static BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(ConfigurationHeader), null, BindingMode.OneWay, null, (bindable, oldVal, newVal) => ((ConfigurationHeader)bindable).UpdateConfigurationLabel((string)newVal));

		public string TitleText
		{
			get => (string)GetValue(TitleTextProperty);
			set => SetValue(TitleTextProperty, value);
		}

		public ConfigurationHeader()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Calling this directly changes the label without updating TitleText.
		/// </summary>
		public void UpdateConfigurationLabel(string text)
		{
			ConfigurationLabel.Text = text;
		}

	}
}
