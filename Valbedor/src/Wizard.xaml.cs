/*
 * Shows a full-screen wizard page with no navigation bar, sizing its carousel to the page and
 * passing the page height to a bound view model. Page resizes flow to the carousel and view model,
 * and when the view model raises a change for AnimateTitle with a true value, a logo is faded and
 * slid out.
 */
using CarouselView.FormsPlugin.Abstractions;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Wizard : ContentPage
	{
        double height;
        double width;
        WizardViewModel vm;
        public Wizard ()
		{
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }

            // The page is not laid out yet, so these sizes are usually -1; real sizes arrive
            // through MainPageSizeChanged.
            height = Height;
            width = Width;
            carouselWizard.HeightRequest = height;
            carouselWizard.WidthRequest = width;

            vm = new WizardViewModel();
            BindingContext = vm;
            vm.PropertyChanged += Vm_PropertyChanged;
            SizeChanged += MainPageSizeChanged;
        }
        protected override void OnAppearing()
        {

        }


        void MainPageSizeChanged(object sender, EventArgs e)
        {
            height = Height;
            width = Width;
            carouselWizard.HeightRequest = height;
            carouselWizard.WidthRequest = width;
            vm.SetHeight(height);
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matched by string, so renaming the view model property would silently stop the
            // animation.
            if(e.PropertyName == "AnimateTitle")
            {
                // A false value does nothing, so the logo is never brought back.
                if (vm.AnimateTitle)
                {
                    AnimateLogo_Out();
                }
            }
        }

        void AnimateLogo_Out()
        {
            uint len = 1000;
            // Neither animation is awaited, so the fade and the 200-unit upward slide run together
            // over 1000 ms.
            ValbedorSquare.FadeTo(0,len, Easing.CubicInOut);
            ValbedorSquare.TranslateTo(0, -200, len, Easing.CubicInOut);
        }
    }
}
