/*
 * Backs the settings screens through four shared singletons: ConfigurationModel,
 * SourceConfigurationModel, InformationModel and NetworkModel. FetchSettings runs the device,
 * network and config queries once, guarded by a GlobalResources flag, and waits on
 * CommandV2.IsGetting so it does not overlap other reads. The static IP flow is one sequence:
 * EthernetDHCP or WiFiDHCP sets NetworkModel.IsEthernet, saves the DHCP flag and opens a StaticIP
 * page bound to this instance; SetDHCP or ExitDHCP then closes it and either stores or restores,
 * depending on that same IsEthernet value. Most other commands open a modal page, or call one
 * model method and report its boolean result in a toast.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Valbedor.BLE;
using System.Threading.Tasks;

namespace Valbedor
{
    /// <summary>
    /// Backs the settings screens: config switches, Wi-Fi/AP/WPS actions, DHCP and static IP
    /// editing, and links to the Bluetooth and source pages.
    /// </summary>
    public class ConfigurationViewModel : BaseViewModel
    {

        private readonly OnOffToBoolConverter OnOffToBool = new OnOffToBoolConverter();
        private readonly BoolToStringConverter BoolToString = new BoolToStringConverter();

        /// <summary>
        /// Label passed to the toast after a LAN or WAN store.
        /// </summary>
        private string storeItem;
        /// <summary>
        /// DHCP flag saved when the static IP page opens, read back by ExitDHCP.
        /// </summary>
        private bool isDHCP;
        /// <summary>
        /// The user's answer to the reboot prompt shown by SetConfigItem.
        /// </summary>
        private bool disconnect;

        private ConfigurationModel configurationModel;
        private SourceConfigurationModel sourceConfigurationModel;
        private InformationModel informationModel;
        private NetworkModel networkModel;

        public ConfigurationModel ConfigurationModel
        {
            get => configurationModel;
            set => SetProperty(ref configurationModel, value, nameof(ConfigurationModel));
        }

        public SourceConfigurationModel SourceConfigurationModel
        {
            get => sourceConfigurationModel;
            set => SetProperty(ref sourceConfigurationModel, value, nameof(SourceConfigurationModel));
        }

        public InformationModel InformationModel
        {
            get => informationModel;
            set => SetProperty(ref informationModel, value, nameof(InformationModel));
        }

        public NetworkModel NetworkModel
        {
            get => networkModel;
            set => SetProperty(ref networkModel, value, nameof(NetworkModel));
        }

        public ICommand SetConfigCommand { get; set; }

        public ICommand SetMaxVolumeCommand { get; set; }
        public ICommand EnableWPSCommand { get; set; }
        public ICommand ScanWiFiCommand { get; set; }
        public ICommand EnableAPModeCommand { get; set; }
        public ICommand ForgetAccessPointCommand { get; set; }
        public ICommand WiFiDHCPCommand { get; set; }
        public ICommand EthernetDHCPCommand { get; set; }
        public ICommand SetDHCPCommand { get; set; }
        public ICommand ExitDHCPCommand { get; set; }
        public ICommand StoreSourceConfigCommand { get; set; }

        public ICommand BluetoothPairedDevicesCommand { get; set; }

        // ##################################################################
        public ConfigurationViewModel()
        {
            // The same singletons BluetoothViewModel uses, so both screens see the same
            // configuration state.
            ConfigurationModel = ConfigurationModel.Instance;
            SourceConfigurationModel = SourceConfigurationModel.Instance;
            InformationModel = BLE.InformationModel.Instance;
            NetworkModel = BLE.NetworkModel.Instance;

            SetConfigCommand = new Command<string>(SetConfigItem);

            EnableWPSCommand = new Command(EnableWPS);
            ScanWiFiCommand = new Command(WiFiScan);

            StoreSourceConfigCommand = new Command(StoreSourceConfig);

            EnableAPModeCommand = new Command(APMode);
            ForgetAccessPointCommand = new Command(ForgetAccessPoint);

            WiFiDHCPCommand = new Command(WiFiDHCP);
            EthernetDHCPCommand = new Command(EthernetDHCP);

            SetDHCPCommand = new Command(SetDHCP);
            ExitDHCPCommand = new Command(ExitDHCP);

            BluetoothPairedDevicesCommand = new Command(BluetoothPairedDevices);
        }

        // ##################################################################
        /// <summary>
        /// Fetch all settings
        /// </summary>
        public async void FetchSettings()
        {
            // prevent frequent fetching
            if (GlobalResources.Current.IsFetched_Confuguration)
            {
                // The flag is set only at the end of a completed fetch, and nothing here clears
                // it, so later calls return at once.
                return;
            }

            // prevent during a firmware update
            if (GlobalResources.Current.IsUpdating)
            {
                return;
            }

            // wait for other commands to finish
            do
            {
                // The loop waits at least 250 ms even when nothing is running. If another read
                // holds the flag for 600 ms, it runs three times, about 750 ms.
                await Task.Delay(250);
            }
            while (CommandV2.IsGetting);
            // Claims the shared flag, so SetConfigItem and other readers back off until the three
            // queries finish.
            CommandV2.IsGetting = true;
            GlobalResources.Current.ShowIsFetching(true);

            // Make all settings queries
            await InformationModel.Query_DeviceInformation();
            // The queries run one after another, each awaited before the next starts.
            await NetworkModel.Query_Network();
            await ConfigurationModel.Config_GetConfig();

            CommandV2.IsGetting = false;
            GlobalResources.Current.ShowIsFetching(false);

            // Set after the flags are released, so a fetch counts as done only when all three
            // queries have returned.
            GlobalResources.Current.IsFetched_Confuguration = true;
        }

        // ################################################################################ 
        //Bluetooth Manual Connect
        private void BluetoothPairedDevices()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Builds a new page on each call. The push is queued on the UI thread and the
                // method returns before it happens.
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new BluetoothPairedDevices());
            });
        }

        private void EnableWPS()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new WPSEnabled());
            });
        }

        private async void WiFiScan()
        {
            // Unlike the other page pushes, this one is awaited directly instead of queued through
            // BeginInvokeOnMainThread.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new WiFiAccessPoint());
        }

        private async void APMode()
        {
            // The saving indicator stays on until the model call returns, and the toast reports
            // the call's result.
            GlobalResources.Current.ShowIsSaving(true);
            bool response = await NetworkModel.EnableAccessPointMode();
            string message = "Enable Access Point Mode";
            GlobalResources.Current.ShowToastNotification(response, "Network", message);
            GlobalResources.Current.ShowIsSaving(false);
        }

        // Static IP
        private async void EthernetDHCP()
        {
            NetworkModel.IsEthernet = true;
            // Keeps the current DHCP flag so ExitDHCP can put it back if the user leaves without
            // storing.
            isDHCP = NetworkModel.LAN_dhcp;

            StaticIP staticIP = new StaticIP();
            // The page binds to this view model, so its edits go to the same NetworkModel and
            // isDHCP that SetDHCP and ExitDHCP use.
            staticIP.BindingContext = this;

            IsBusy = true;
            // The await returns once the page is shown, so the LAN query fills in the fields while
            // the page is open.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(staticIP);

            await NetworkModel.Query_LAN();
            IsBusy = false;
        }

        private async void WiFiDHCP()
        {
            NetworkModel.IsEthernet = false;
            // Wi-Fi counterpart of EthernetDHCP, saving the WAN DHCP flag instead of the LAN one.
            isDHCP = NetworkModel.WAN_dhcp;

            StaticIP staticIP = new StaticIP();
            staticIP.BindingContext = this;

            IsBusy = true;
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(staticIP);

            // As in EthernetDHCP, the WAN query fills the open page after it is shown.
            await NetworkModel.Query_WAN();
            IsBusy = false;
        }

        // Store static IP address and forget access point
        private async void SetDHCP()
        {
            // The static IP page is closed before saving, and the IsEthernet value set on entry
            // picks LAN or WAN.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();

            GlobalResources.Current.ShowIsSaving(true);

            if (NetworkModel.IsEthernet)
            {
                storeItem = "Ethernet DHCP/Static";
                // Stores the LAN settings through NetworkModel, and the toast shows the result
                // under the label "Ethernet DHCP/Static".
                bool stored = await NetworkModel.Set_LAN();
                GlobalResources.Current.ShowToastNotification(stored, "Store", storeItem);

            }
            else
            {
                storeItem = "WiFi DHCP/Static";
                bool stored = await NetworkModel.Set_WAN();
                GlobalResources.Current.ShowToastNotification(stored, "Store", storeItem);
            }
            
            GlobalResources.Current.ShowIsSaving(false);
        }

        // Exit without storing
        private async void ExitDHCP()
        {
            // Restores only the DHCP flag. Other address fields edited on the page are not
            // restored here.
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();

            if (NetworkModel.IsEthernet)
            {
                // Puts back the flag saved on entry for whichever interface the page was opened
                // for.
                NetworkModel.LAN_dhcp = isDHCP;
            }
            else
            {
                NetworkModel.WAN_dhcp = isDHCP;
            }
        }

        private async void ForgetAccessPoint()
        {
            // DisplayAlert returns true only for "OK"; Cancel leaves everything as it was.
            var action = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Forget Wi-Fi Network", "Select OK to forget the connected Wi-Fi Network.", "OK", "Cancel");
            if (action)
            {
                bool forgotten = await NetworkModel.ForgetAccessPoint();
                GlobalResources.Current.ShowToastNotification(forgotten, "Network", "Forget Wi-Fi Network");

                if (forgotten)
                {
                    // Only on success, the local fields get placeholder values, so the screen
                    // shows no network without a new query.
                    NetworkModel.WAN_ssid = "none";
                    NetworkModel.WAN_ipaddr = "0.0.0.0";
                }
            }

        }

        private void StoreSourceConfig()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new SourceConfiguration());
            });

        }      

        // ##############################################################################
        // Device configuration
        // ##############################################################################
        /// <summary>
        /// Update switch on the dashboard view
        /// </summary>
        /// <param name="key">keyword to set on or off</param>
        async private void SetConfigItem(string key)
        {
            // Changes made while a fetch is running are dropped, not queued.
            if (CommandV2.IsGetting)
            {
                // A change tapped while a fetch is running is neither stored nor reported.
                return;
            }

            GlobalResources.Current.ShowIsSaving(true);
            // The response carries both the success flag and the item label the toast shows.
            ConfigurationStoreResponse response = await ConfigurationModel.Store_ConfigItem(key);
            GlobalResources.Current.ShowIsSaving(false);

            GlobalResources.Current.ShowToastNotification(response.Successful, "Store", response.Item);

            // Only the "btvolctrl" key asks for a reboot, and it is shown after the store whatever
            // the store result was.
            if (key == "btvolctrl")
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // DisplayAlert returns true for "Reboot", and only that answer disconnects the
                    // device.
                    disconnect = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Reboot Required", "Disconnect now to apply Bluetooth Volume Control.", "Reboot", "Later");

                    if (disconnect)
                    {
                        GlobalResources.Current.DisconnectDevice();
                    }
                });
            }
        }
    }
}
