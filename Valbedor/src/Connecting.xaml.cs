/*
 * Page bound to one SelectedDeviceViewModel while visible; it animates its content in and, on iOS,
 * darkens the status bar until the page disappears.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Connecting : ContentPage
	{
		SelectedDeviceViewModel vm = new SelectedDeviceViewModel();

		public Connecting()
		{
			InitializeComponent();

			if (Device.RuntimePlatform == "iOS")
			{
				DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
			}

		}

		protected override void OnAppearing()
		{
			BindingContext = vm;
			// Not awaited, so OnAppearing returns while the fade and the slide run together.
			OnApperingAnimation();
		}

		private async void OnApperingAnimation()
		{
			await Task.WhenAll(
				connectingContent.FadeTo(1, 200, Easing.Linear),
				connectingContent.TranslateTo(0, 0, 300)
			);

		}

		protected override void OnDisappearing()
		{
			if (Device.RuntimePlatform == "iOS")
			{
				DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
			}

			// Detaches the view model while the page is hidden; OnAppearing rebinds the same
			// instance.
			BindingContext = null;
		}
	}
}
