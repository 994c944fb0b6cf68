/*
 * A modal page that binds to its own view model and runs entry and exit animations. It darkens the
 * iOS status bar while shown and slides a Wi-Fi connect panel in or out whenever the view model's
 * ShowAccessPointConnect flag changes. It also scrolls back to the top on scan and enables the
 * password entry according to the picker selection.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFiAccessPoint : ContentPage
    {
        /// <summary>
        /// One view model per page instance; it is both the binding source and the source of the
        /// PropertyChanged events handled below.
        /// </summary>
        private WiFiAccessPointViewModel vm = new WiFiAccessPointViewModel();

        public WiFiAccessPoint()
        {
            InitializeComponent();
            BindingContext = vm;
            vm.PropertyChanged += Vm_PropertyChanged;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Paired with SetLightTheme in OnDisappearing, so the dark status bar lasts only
                // while this page is visible.
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }
            TitleAnimation();
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            }
        }

        private async void TitleAnimation()
        {
            // Fade and slide run concurrently; translating to 0,0 returns the title to its layout
            // position.
            await Task.WhenAll(
                PageTitle.FadeTo(1, 250, Easing.Linear),
                PageTitle.TranslateTo(0, 0, 300, null));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Recomputed on every size allocation, so the image height follows page height changes
            // such as rotation.
            TopImage.HeightRequest = Utils.GetHeight(Height);
        }

        private async void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowAccessPointConnect")
            {
                if (vm.ShowAccessPointConnect)
                {
                    await Task.WhenAll(
                        wifiConnect.FadeTo(1, 400, Easing.Linear),
                        wifiConnect.TranslateTo(0, 0, 500, Easing.SinOut));
                }
                else
                {
                    // Fades out while sliding 1500 units below the layout position; showing again
                    // translates back to 0,0.
                    await Task.WhenAll(
                        wifiConnect.FadeTo(0, 400, Easing.Linear),
                        wifiConnect.TranslateTo(0, 1500, 500, Easing.SinIn));
                }
            }
        }

        private void Handle_ScanClicked(object sender, EventArgs e)
        {
            // Not awaited; the animated scroll back to the top runs on its own.
            scrollViewMain.ScrollToAsync(0, 0, true);
        }

        private void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            // Index 0 disables the password entry; any other index, including -1 for no selection,
            // enables it.
            passwordEntry.IsEnabled = picker.SelectedIndex != 0;
        }

        private async void Exit(object sender, EventArgs e)
        {
            // Clears the bindings to the view model before the modal page is popped.
            BindingContext = null;
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
