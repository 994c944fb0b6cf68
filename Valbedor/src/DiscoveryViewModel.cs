/*
 * Drives the device search screen. StartScan clears DeviceList, hooks Base.DeviceFoundEvent and
 * awaits Base.BleStartScan, while Ble_DeviceDiscovered adds each new device and updates
 * DevicesFound and DiscoveryListHeight. When the scan ends, NoDevicesFound is set if nothing
 * arrived and IsScanning is cleared. ConnectSelected shows the Connecting modal and connects
 * through Base. On success it goes on to Connect, which queries the product ID and wizard flag
 * before pushing the next page; on failure it disconnects, pops the modal and shows an alert.
 * UnloadAsync detaches the handler and stops any scan.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Valbedor.BLE;
using Plugin.Permissions.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    public class DiscoveryViewModel : BaseViewModel
    {
        /// <summary>
        /// Outcome of the last ConnectSelected attempt; on a platform other than iOS or Android it
        /// keeps its previous value.
        /// </summary>
        bool IsConnected = false;

        public INavigation Navigation { get; set; }

        public ICommand SearchDevice { get; set; }
        public ICommand ShowSettingsCommand { get; set; }
        public ICommand NoDeviceCommand { get; set; }
        public ICommand ConnectSelectedCommand { get; set; }

        ObservableCollection<IDevice> deviceList;
        public ObservableCollection<IDevice> DeviceList
        {
            get => deviceList;
            set
            {
                deviceList = value;
                OnPropertyChanged("DeviceList");
            }
        }

        bool isScanning;
        public bool IsScanning
        {
            get => isScanning;
            set
            {
                isScanning = value;
                OnPropertyChanged("IsScanning");
            }
        }

        bool devicesFound;
        public bool DevicesFound
        {
            get => devicesFound;
            set
            {
                devicesFound = value;
                OnPropertyChanged("DevicesFound");
            }
        }

        bool noDevicesFound;
        public bool NoDevicesFound
        {
            get => noDevicesFound;
            set
            {
                noDevicesFound = value;
                OnPropertyChanged("NoDevicesFound");
            }
        }

        int discoveryListHeight;
        public int DiscoveryListHeight
        {
            get => discoveryListHeight;
            set
            {
                discoveryListHeight = value;
                OnPropertyChanged("DiscoveryListHeight");
            }
        }

        /// <summary>
        /// The flags are reset through the main thread queue, so they change after the constructor
        /// returns.
        /// </summary>
        public DiscoveryViewModel()
        {         
            Device.BeginInvokeOnMainThread(()=> {
                NoDevicesFound = false;
                DevicesFound = false;
                IsConnected = false;
            });

            SearchDevice = new Command(StartScan);
            ShowSettingsCommand = new Command(ShowSettings);
            DeviceList = new ObservableCollection<IDevice>();
            NoDeviceCommand = new Command(ShowNoDevice);
            ConnectSelectedCommand = new Command<IDevice>(ConnectSelected);

            MessagingCenter.Subscribe<App>(this, "ScanStart", (sender) =>
            {
            });

            MessagingCenter.Subscribe<App>(this, "ScanStop", (sender) =>
            {
            });
        }

        public async void StartScan()
        {
            try
            {
                // A scan is skipped when Base already reports a connection or when IsScanning is
                // set.
                if (Base.ConnectState == BleConnectState.Connected)
                    return;

                if (IsScanning)
                    return;

                // On Android, location permission is checked and requested if not granted; the
                // scan continues whatever the answer.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var locationStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                    if (locationStatus != PermissionStatus.Granted)
                    {
                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                        var status = results[Permission.Location];
                    }
                }

                Device.BeginInvokeOnMainThread(()=> {
                    NoDevicesFound = false;
                    DevicesFound = false;
                    IsScanning = true;
                });

                // Clearing here means each scan lists only devices reported during that scan.
                DeviceList.Clear();
                // The handler is attached once however many scans the page runs, and removed in
                // UnloadAsync.
                Base.DeviceFoundEvent -= Ble_DeviceDiscovered;
                Base.DeviceFoundEvent += Ble_DeviceDiscovered;

                // Completes when Base ends the scan; found devices arrive meanwhile through
                // Ble_DeviceDiscovered.
                await Base.BleStartScan();

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (DeviceList.Count == 0)
                    {
                        NoDevicesFound = true;
                    }
                    IsScanning = false;
                });
            }
            catch (Exception)
            {
                // A scan that cannot start or fails ends like one that found nothing, so the user
                // can search again.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (DeviceList.Count == 0)
                    {
                        NoDevicesFound = true;
                    }
                    IsScanning = false;
                });
            }
        }

        public override Task UnloadAsync()
        {
            Base.DeviceFoundEvent -= Ble_DeviceDiscovered;
            StopScanning();

            return base.UnloadAsync();
        }
        
        /// <summary>
        /// A device reported again is ignored by Contains. Each new device adds 100 to the list
        /// height, so three devices give 300. DevicesFound turns true when the list reaches its
        /// first entry.
        /// </summary>
        void Ble_DeviceDiscovered(object sender, IDevice dev)
        {
            if (!DeviceList.Contains(dev))
            {
                DeviceList.Add(dev);

                DiscoveryListHeight = 100 * DeviceList.Count;
            }

            if (DeviceList.Count == 1)
            {
                if (DevicesFound)
                    return;

                DevicesFound = true;
            }
        }

        /// <summary>
        /// Failures from Base.BleStopScan are swallowed, so UnloadAsync can call this whether or
        /// not a scan is running.
        /// </summary>
        public void StopScanning()
        {
            try
            {
                Base.BleStopScan();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The Connecting modal is pushed before connecting; on success it is left in place, and on
        /// failure it is popped before the alert.
        /// </summary>
        public async void ConnectSelected(IDevice device)
        {
            await Application.Current.MainPage.Navigation.PushModalAsync(new Connecting());
            SelectedDeviceModel.Instance.SelectedDevice = device.Name;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the connect is bounded by Utils.WithTimeout with 10000; Android awaits
                // Base.BleConnectDevice without a bound.
                var state = await Utils.WithTimeout(Base.BleConnectDevice(device), 10000);
                if(state)
                {
                    IsConnected = true;
                }
                else
                {
                    IsConnected = false;
                }
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                var state = await Base.BleConnectDevice(device);
                IsConnected = state;
            }

            if (IsConnected)
            {
                // A successful connection empties the list and collapses its height before moving
                // on.
                DeviceList.Clear();
                DiscoveryListHeight = 0;

                Connect();
            }
            else
            {
                // After a failed or timed-out attempt, Base is told to disconnect before the modal
                // is popped.
                await Base.BleDisconnectDevice();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    await Application.Current.MainPage.DisplayAlert("Connection Failed", "Failed To Connect To Device", "OK");
                });
            }
        }

        /// <summary>
        /// Queries the product ID first; then a true Config_GetWizard result pushes
        /// RootMasterDetailPage and a false one pushes Wizard.
        /// </summary>
        async void Connect()
        {
            await InformationModel.Instance.Query_PID();
            var showWizard = await ConfigurationModel.Config_GetWizard();
            if (showWizard)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new RootMasterDetailPage());
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new Wizard());
            }
        }

        async void ShowSettings()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new Settings());
        }

        /// <summary>
        /// With an empty list this always shows the no-device state; otherwise it toggles it.
        /// </summary>
        void ShowNoDevice()
        {
            if (DeviceList.Count == 0)
            {
                Device.BeginInvokeOnMainThread(() => {
                    NoDevicesFound = true;
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() => {
                NoDevicesFound = !NoDevicesFound;
            });
        }
    }
}
