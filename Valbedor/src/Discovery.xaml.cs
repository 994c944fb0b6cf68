/*
 * Runs the device discovery screen. On each appearance it builds a new DiscoveryViewModel, binds
 * it, listens for its property changes and starts a scan. IsScanning changes switch the page
 * between a pulsing scanning view and the idle view, and NoDevicesFound slides a panel in or out.
 * Animations are committed on the page under names, so the running pulse can be found and stopped
 * by its name. On disappearing, the handler is removed and the view model unloaded, and on iOS the
 * binding is also cleared.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Discovery : ContentPage
    {
        /// <summary>
        /// Loops ScanningText opacity between 1 and 0.3. Its committed name "pulseText" is what
        /// StartScanningUI checks to tell whether the scanning view is already running.
        /// </summary>
        Animation pulseText;
        Animation ShowScanningText;
        Animation HideScanningText;
        Animation animate;
        
        /// <summary>
        /// Replaced on every OnAppearing, and the page handler is attached only to the current
        /// instance.
        /// </summary>
        DiscoveryViewModel vm;

        public Discovery()
        {
            // iOS shows the navigation bar and other platforms hide it. The back button is hidden
            // on every platform.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, true);
            } else
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }


        }

        protected async override void OnAppearing()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }

            animate = new Animation();


            // A new view model is created on each appearance, so this subscription must be matched
            // by the removal in OnDisappearing. Otherwise earlier view models would keep calling
            // into this page.
            vm = new DiscoveryViewModel();
            this.BindingContext = vm;
            vm.PropertyChanged += Vm_PropertyChanged;

            TitleAnimation();
            vm.StartScan();
            // StartScan does nothing while connected, so no scanning is shown then.
            if (BLE.Base.ConnectState != BLE.BleConnectState.Connected)
                StartScanningUI();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // The view model left behind no longer drives this page.
            vm.PropertyChanged -= Vm_PropertyChanged;
            // Unloads through BindingContext, which holds the view model set in OnAppearing.
            await (this.BindingContext as BaseViewModel)?.UnloadAsync();

            if (Device.RuntimePlatform == "iOS")
            {
                this.BindingContext = null;
            }
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            // The top background height is derived from the current page height and is recomputed
            // on each size allocation, such as a rotation.
            Background_Top.HeightRequest = Utils.GetHeightMain(Height);

        }

        private async void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This is an async void event handler, so no caller can observe its exceptions. They
            // are caught here instead.
            try
            {
                if (e.PropertyName == nameof(DiscoveryViewModel.IsScanning))
                {
                    if (vm.IsScanning)
                    {
                        StartScanningUI();
                    }
                    else
                    {
                        StopScannnigUI();
                    }
                }

                if (e.PropertyName == nameof(DiscoveryViewModel.NoDevicesFound))
                {
                    if (vm.NoDevicesFound)
                    {
                        NoDevicePanel.IsVisible = true;
                        // The panel is made visible before it slides in so the motion can be seen.
                        // Hiding reverses the order: it first slides down by the page height, then
                        // becomes invisible.
                        await NoDevicePanel.TranslateTo(0, 0, 400, Easing.CubicInOut);
                    } else
                    {
                        await NoDevicePanel.TranslateTo(0, this.Height, 600, Easing.CubicInOut);
                        NoDevicePanel.IsVisible = false;
                    }

                }
            }
            catch (Exception)
            {

            }
        }


        async void StartScanningUI()
        {
            // If the repeating pulse is already running, the scanning view is up. Returning here
            // stops a second pulse and fade from starting when both OnAppearing and an IsScanning
            // change call this.
            if (this.AnimationIsRunning("pulseText"))
            {
                return;
            }


            // Fresh animations each time, so segments added for an earlier scan are not carried
            // over.
            ShowScanningText = new Animation();
            pulseText = new Animation();

            ShowScanningText.Add(0, 1, new Animation((d) => ScanningText.Opacity = d, ScanningText.Opacity, 1, Easing.SinInOut));
            // Commit is given a rate of 250 and a length of 1000 ms, so this 0 to 0.1 segment
            // fades Scan out during the first 100 ms.
            ShowScanningText.Add(0, 0.1, new Animation((d) => Scan.Opacity = d, Scan.Opacity, 0, Easing.SinInOut));

            ShowScanningText.Commit(this, "ShowScanningText", 250, 1000);

            // Over 2000 ms, opacity drops from 1 to 0.3 in the first 1000 ms and rises back in the
            // next 1000 ms. The repeat callback always returns true, so the pulse loops until it
            // is aborted.
            pulseText.Add(0, 0.5, new Animation((v) => ScanningText.Opacity = v, 1, 0.3));
            pulseText.Add(0.5, 1, new Animation((v) => ScanningText.Opacity = v, 0.3, 1));

            pulseText.Commit(this, "pulseText", length: 2000, easing: Easing.Linear, repeat: () => true, finished: (v, c) => ScanningText.Opacity = 1);

            ScanningGrid.IsVisible = true;
            await ScanningGrid.FadeTo(1, 500, Easing.SinInOut);

            animationView.Play();

        }

        async void StopScannnigUI()
        {
            // The pulse is stopped first so it no longer sets ScanningText opacity while the hide
            // animation fades it out.
            this.AbortAnimation("pulseText");

            HideScanningText = new Animation();
            HideScanningText.Add(0, 1, new Animation((d) => ScanningText.Opacity = d, ScanningText.Opacity, 0, Easing.SinInOut));
            HideScanningText.Add(0, 1, new Animation((d) => Scan.Opacity = d, Scan.Opacity, 1, Easing.SinInOut));


            HideScanningText.Commit(this, "HideScanningText", 250, 1000);
            // The grid fades out before it is hidden, and the animation view is paused afterwards.
            await ScanningGrid.FadeTo(0, 500, Easing.SinInOut);
            ScanningGrid.IsVisible = false;

            animationView.Pause();




        }

        async void TitleAnimation()
        {
            // The 300 ms fade and the 400 ms slide run at the same time, so the await ends when
            // the slide finishes.
            _ = await Task.WhenAll(
                PageTitle.FadeTo(1, 300, Easing.Linear),
                PageTitle.TranslateTo(0, 0, 400, null)
                );

        }
    }
}
