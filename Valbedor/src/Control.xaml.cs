/*
 * Binds the page to a ControlViewModel and, on iOS, calls HideVolumeHID while the page is shown
 * and ShowVolumeHID when it leaves. When TopMenu_IsVisible turns true, bluetoothDeviceList reloads
 * paired devices.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Control : ContentPage
    {
        ControlViewModel vm = new ControlViewModel();

        public Control ()
		{
			InitializeComponent ();
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
#pragma warning disable CS0618 // 型またはメンバーが旧式です
                DependencyService.Get<IDisableVolumeHIDManager>().HideVolumeHID();
#pragma warning restore CS0618 // 型またはメンバーが旧式です
            }
            // This is paired with the removal in OnDisappearing, so repeated appearances leave
            // only one handler attached.
            vm.PropertyChanged += Vm_PropertyChanged;         
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
#pragma warning disable CS0618 // 型またはメンバーが旧式です
                DependencyService.Get<IDisableVolumeHIDManager>().ShowVolumeHID();
#pragma warning restore CS0618 // 型またはメンバーが旧式です
            }
            vm.PropertyChanged -= Vm_PropertyChanged;
        }

        async void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The list reloads only when the menu becomes visible, not when it is hidden.
            if (e.PropertyName == "TopMenu_IsVisible" && vm.TopMenu_IsVisible)
            {
                bluetoothDeviceList.GetPairedDevices();
            }
        }
    }
}
