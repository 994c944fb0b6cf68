/*
 * Code-behind for a page bound to a view model that starts its picker on the first entry and
 * animates the title in each time the page appears. On iOS it switches the status bar to the dark
 * style while the page is shown and back to light when it leaves.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourceConfiguration : ContentPage
    {
        SourceConfigurationViewModel vm = new SourceConfigurationViewModel();
        public SourceConfiguration()
        {
            InitializeComponent();
            BindingContext = vm;
            SourcePicker.SelectedIndex = 0;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == "iOS") { DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme(); }
            // Not awaited, so the page keeps appearing while the fade and slide run.
            TitleAnimation();
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == "iOS") { DependencyService.Get<IStatusBarStyleManager>().SetLightTheme(); }
        }

        async void TitleAnimation()
        {
            // The 250 ms fade and the 300 ms slide back to the title's laid-out position run
            // together.
            await Task.WhenAll(
                PageTitle.FadeTo(1, 250, Easing.Linear),
                PageTitle.TranslateTo(0, 0, 300, null));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs on every size allocation, so the image height follows the current page height.
            TopImage.HeightRequest = Utils.GetHeight(Height);
        }
    }
}
