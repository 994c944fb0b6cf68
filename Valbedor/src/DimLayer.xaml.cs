/*
 * Xamarin.Forms view that shows its bindable Title in the DimLayerLabel element from its XAML, so
 * setting Title in code or through a binding updates the label text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DimLayer : ContentView
    {
        public DimLayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Xamarin.Forms runs the callback only when the value changes, so a Title left at its null
        /// default keeps whatever text the XAML gives the label.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(DimLayer), null, BindingMode.OneWay, null, (bindable, oldVal, newVal) =>
        {
            ((DimLayer)bindable).UpdateConfigurationLabel((string)newVal);
        });

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }


        public void UpdateConfigurationLabel(string text)
        {
            DimLayerLabel.Text = text;
        }
    }
}
