/*
 * Shows a settings page that turns the navigation bar text black when built and binds a fresh view
 * model each time it appears; leaving restores white bar text, and on iOS the status bar style is
 * switched through a platform service.
 */
using Xamarin.Forms;

namespace Valbedor
{
    public partial class Settings : ContentPage
    {
        public Settings()
        {
            InitializeComponent();

            ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.Black;
        }

        protected override void OnAppearing()
        {
            // The page binds to a new instance on every appearance, not one kept from an earlier
            // visit.
            BindingContext = new SettingsViewModel();

            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            }
        }

        protected override void OnDisappearing()
        {
            ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;

            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }
        }
    }
}
