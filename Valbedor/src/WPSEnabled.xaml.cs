/*
 * Shows a page that tracks the view model's WPS state, sizing the top background to the page
 * height and pulsing the state text while that state is "2" or "3". The constructor wires the view
 * model and event handlers. OnAppearing sets the iOS dark status bar, builds a fresh pulse
 * animation and slides the title in. OnDisappearing undoes each of these and, if the page is not
 * modal, unsubscribes the view model.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WPSEnabled : ContentPage
    {
        Animation pulseText;
        WPSEnabledViewModel vm;
        public WPSEnabled()
        {
            InitializeComponent();
            vm = new WPSEnabledViewModel();
            BindingContext = vm;
            SizeChanged += OnSizeChanged;
            (BindingContext as WPSEnabledViewModel).PropertyChanged += Vm_PropertyChanged;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == "iOS") DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();

            // A new Animation each time the page appears, because the state handler adds its
            // children to this instance.
            pulseText = new Animation();

            TitleAnimation();
        }

        protected override void OnDisappearing()
        {
            this.AbortAnimation("pulseText");
            if (Device.RuntimePlatform == "iOS") DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            BindingContext = null;
            SizeChanged -= OnSizeChanged;
            vm.PropertyChanged -= Vm_PropertyChanged;
            // Once the page is closed, by any way, its view model no longer follows the product.
            if (!this.IsModal())
                vm.Unsubscribe();
        }

        async void TitleAnimation()
        {
            await Task.WhenAll(
                PageTitle.FadeTo(1, 250, Easing.Linear),
                PageTitle.TranslateTo(0, 0, 300)
            );

        }

        void OnSizeChanged(object sender, EventArgs e)
        {
            Background_Top.HeightRequest = Utils.GetHeight(Height);
        }

        void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WpsState")
                if (vm.WpsState == "2" || vm.WpsState == "3")
                {
                    pulseText.Add(0, 0.5, new Animation(
                        v => stateText.Opacity = v,
                        1,
                        0.3)
                    );
                    pulseText.Add(0.5, 1, new Animation(
                        v => stateText.Opacity = v,
                        0.3,
                        1)
                    );

                    // Each 2000 ms cycle fades opacity from 1 to 0.3 and back. The repeat callback
                    // returns true, so it loops until OnDisappearing aborts "pulseText", and the
                    // finish callback then restores opacity 1.
                    pulseText.Commit(this, "pulseText", 16, 2000, Easing.Linear, (v, c) => stateText.Opacity = 1, () => true);
                }

        }
    }
}
