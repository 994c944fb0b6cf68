/*
 * Shows the view model's paired Bluetooth devices and plays a pairing animation when the view
 * model reports nothing paired. On iOS it sets a dark status bar while visible and a light one on
 * leaving. Once the finish handler runs, the animation is not started again.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
    public partial class BluetoothPairedDevices : ContentPage
    {
        BluetoothViewModel vm = new BluetoothViewModel();

        /// <summary>
        /// Once true, later NothingPaired changes no longer start the animation; nothing here
        /// resets it.
        /// </summary>
        bool isFinished;

        public BluetoothPairedDevices()
        {
            InitializeComponent();

            isFinished = false;

            BindingContext = vm;
            vm.GetPairedDevices();

            vm.PropertyChanged += Vm_PropertyChanged;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }

            TitleAnimation();
        }

        private void Handle_OnFinish(object sender, EventArgs e)
        {
            isFinished = true;
        }

        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Acts only when NothingPaired itself changed and is now true; other property
            // notifications are ignored.
            if (e.PropertyName == nameof(vm.NothingPaired) && vm.NothingPaired)
            {
                if (isFinished)
                {
                    return;
                }

                animationBluetoothPair.Play();
            }
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            }
        }
        
        /// <summary>
        /// Runs the fade and slide together; being async void, callers do not wait for it.
        /// </summary>
        private async void TitleAnimation()
        {
            await Task.WhenAll(
                PageTitle.FadeTo(1, 250, Easing.Linear),
                PageTitle.TranslateTo(0, 0, 300)
                );
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            // Recomputed on every size allocation, so the image follows resizes and rotation.
            TopImage.HeightRequest = Utils.GetHeight(Height);
        }
    }
}
