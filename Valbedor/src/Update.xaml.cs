/*
 * Binds a new UpdateViewModel to the page, sizes the top image from the page height, and animates
 * the title in each time the page appears; on iOS it sets a dark status bar on appearing and a
 * light one on disappearing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Update : ContentPage
    {
        UpdateViewModel vm;

        public Update()
        {
            InitializeComponent();
            // The view model is stored in a field so OnDisappearing can read IsBYE.
            vm = new UpdateViewModel();
            BindingContext = vm;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
			base.OnSizeAllocated(width, height);
			TopImage.HeightRequest = Utils.GetHeight(this.Height);
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == "iOS")
            {
				DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }

            TitleAnimation();
        }

        protected override void OnDisappearing()
        {
            // While IsBYE is true, the dark status bar style stays in place.
            if (
                !vm.IsBYE &&
                Device.RuntimePlatform == "iOS")
            {
				DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            }
        }

        private async void TitleAnimation()
		{
			// The fade and slide run at the same time; the await ends when the 300 ms slide
			// finishes.
			await Task.WhenAll(
				PageTitle.FadeTo(1, 250, Easing.Linear),
				PageTitle.TranslateTo(0, 0, 300)
			);
		}
    }
}
