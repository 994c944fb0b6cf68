/*
 * Runs the device setup wizard. Wizard_Position is the current page, and the Show_ flags choose
 * which network panel is visible. NetworkStatus, ShowNext, ShowBack, ShowCancel and ShowSkip drive
 * the buttons. Construction resets the panels, reads device name, MHR and network state, and
 * subscribes to NetworkModel changes and BLE connection state. Picking Ethernet or Wi-Fi raises
 * the matching Show_ flag, which lets the NetworkModel handler react to LANState or WANState and
 * wait for an IP address. Exit, completion and a BLE disconnect each unsubscribe before leaving.
 */
using System;

using Valbedor.BLE;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Valbedor
{
    public class WizardViewModel : BaseViewModel
    {
        double topHeight;
        bool animateTitle;
        bool showNext;
        bool showBack;
        bool showSkip;
        bool showCancel;
        bool show_NetworkSelection;
        bool show_EthernetConnection;
        bool show_WiFiConnectionMethod;
        bool show_WiFiConnection;
        string networkStatus;
        ConfigurationModel configurationModel;
        NetworkModel networkModel;
        int wizard_Position;

        public double TopHeight { get => topHeight; set => SetProperty(ref topHeight, value); }
        public bool AnimateTitle { get => animateTitle; set => SetProperty(ref animateTitle, value); }
        public bool ShowNext { get => showNext; set => SetProperty(ref showNext, value); }
        public bool ShowBack { get => showBack; set => SetProperty(ref showBack, value); }
        public bool ShowSkip { get => showSkip; set => SetProperty(ref showSkip, value); }
        public bool ShowCancel { get => showCancel; set => SetProperty(ref showCancel, value); }
        public bool Show_NetworkSelection { get => show_NetworkSelection; set => SetProperty(ref show_NetworkSelection, value); }
        public bool Show_EthernetConnection { get => show_EthernetConnection; set => SetProperty(ref show_EthernetConnection, value); }
        public bool Show_WiFiConnectionMethod { get => show_WiFiConnectionMethod; set => SetProperty(ref show_WiFiConnectionMethod, value); }
        public bool Show_WiFiConnection { get => show_WiFiConnection; set => SetProperty(ref show_WiFiConnection, value); }
        public string NetworkStatus { get => networkStatus; set => SetProperty(ref networkStatus, value); }
        public ConfigurationModel ConfigurationModel { get => configurationModel; set => SetProperty(ref configurationModel, value); }
        public NetworkModel NetworkModel { get => networkModel; set => SetProperty(ref networkModel, value); }
        public int Wizard_Position { get => wizard_Position; set => SetProperty(ref wizard_Position, value); }

        //Bindable commands
        public System.Windows.Input.ICommand SetConfigCommand { get; set; }
        public System.Windows.Input.ICommand EthernetConnectionCommand { get; set; }
        public System.Windows.Input.ICommand WiFiConnectionMethodCommand { get; set; }
        public System.Windows.Input.ICommand EnableWPSCommand { get; set; }
        public System.Windows.Input.ICommand ScanWiFiCommand { get; set; }
        public System.Windows.Input.ICommand CancelNetworkCommand { get; set; }
        public System.Windows.Input.ICommand Wizard_NextCommand { get; set; }
        public System.Windows.Input.ICommand Wizard_BackCommand { get; set; }
        public System.Windows.Input.ICommand Wizard_ExitCommand { get; set; }
        public System.Windows.Input.ICommand Wizard_SetupCompleteCommand { get; set; }
        public System.Windows.Input.ICommand Wizard_PositionSelectedCommand { get; set; }

        public WizardViewModel()
        {
            //Default Vars
            Wizard_Position = 0;
            Wizard_NextCommand = new Command(Wizard_Nextpage);
            Wizard_BackCommand = new Command(Wizard_Backpage);
            Wizard_ExitCommand = new Command(Wizard_Exit);
            Wizard_SetupCompleteCommand = new Command(Wizard_Complete);
            Wizard_PositionSelectedCommand = new Command(Wizard_PositionSelected);


            IsBusy = false;
            ShowNext = false;
            ShowBack = false;
            AnimateTitle = false;
            NetworkStatus = "0";
            ResetNetworkDisplays();

            ConfigurationModel = ConfigurationModel.Instance;
            NetworkModel = NetworkModel.Instance;

            SetConfigCommand = new Command<string>(SetConfigItem);
            EthernetConnectionCommand = new Command(EthernetConnection);
            WiFiConnectionMethodCommand = new Command(WiFiConnectionMethod);
            EnableWPSCommand = new Command(EnableWPS);
            ScanWiFiCommand = new Command(WiFiScan);
            CancelNetworkCommand = new Command(ResetNetworkDisplays);

            FetchSettings();

            //Subscribe to the NetworkModel PropertyChanged event;
            NetworkModel.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NetworkModel_PropertyChanged);
            Base.ConnectStateChanged += ConnectedDevice_StateChanged;

        }

        /// <summary>
        /// Skipped while FetchSettings holds CommandV2.IsGetting, so values arriving from a fetch
        /// are not written back. IsSaving stays true for 750 ms after the store finishes.
        /// </summary>
        async void SetConfigItem(string key)
        {
            if (CommandV2.IsGetting) { return; }

            IsSaving = true;
            await ConfigurationModel.Store_ConfigItem(key);
            await Task.Delay(750);
            IsSaving = false;
        }


        /// <summary>
        /// CommandV2.IsGetting is a shared guard: this method, SetConfigItem and the NetworkModel
        /// handler all return early while it is set. The three queries are posted to the main
        /// thread and run in order: device name, MHR, then network state.
        /// </summary>
        async void FetchSettings()
        {
            if (CommandV2.IsGetting) { return; }

            CommandV2.IsGetting = true;
            SelectedDeviceModel.Instance.IsFetching = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ConfigurationModel.Config_GetDeviceName();
                await ConfigurationModel.Config_GetMHR();
                await NetworkModel.Query_Network();
            });

            SelectedDeviceModel.Instance.IsFetching = false;
            CommandV2.IsGetting = false;

            PageExtensions.IsModal(new Connecting());
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// The first forward step turns on the title animation, and nothing here turns it off
        /// again. The position changes on the main thread; ShowBack is updated separately by
        /// Wizard_PositionSelected.
        /// </summary>
        void Wizard_Nextpage()
        {
            if (!AnimateTitle)
            {
                AnimateTitle = true;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                Wizard_Position += 1;
            });
        }

        void Wizard_Backpage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Wizard_Position -= 1;
            });
        }

        /// <summary>
        /// Back is offered only on positions 1 to 4, so position 0 and position 5 both hide it.
        /// </summary>
        void Wizard_PositionSelected()
        {
            if (Wizard_Position > 0 && Wizard_Position < 5)
            {
                ShowBack = true;
            }
            else
            {
                ShowBack = false;
            }
        }

        /// <summary>
        /// Unsubscribes before disconnecting, so the disconnect does not reach
        /// ConnectedDevice_StateChanged and start a pop to root as well.
        /// </summary>
        async void Wizard_Exit()
        {
            //Unsubscribe
            Unsubscribe();
            await Base.BleDisconnectDevice();

            Device.BeginInvokeOnMainThread(async () =>
            {
                // On iOS the status bar returns to the dark style before the wizard page is
                // popped.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var global = DependencyService.Get<IStatusBarStyleManager>();
                    global.SetDarkTheme();
                }

                await Application.Current.MainPage.Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Shows the Connecting modal while Config_WizardComplete runs, then waits a second. The
        /// page on top of the non-modal navigation stack is captured before RootMasterDetailPage is
        /// pushed and removed after it. That way the captured page no longer sits beneath the new
        /// one.
        /// </summary>
        async void Wizard_Complete()
        {
            //Unsubscribe
            Unsubscribe();
            await Application.Current.MainPage.Navigation.PushModalAsync(new Connecting());

            SelectedDeviceModel.Instance.IsFetching = true;

            await ConfigurationModel.Config_WizardComplete();

            await Task.Delay(1000);

            var _lastPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();

            await Application.Current.MainPage.Navigation.PushAsync(new RootMasterDetailPage());

            Application.Current.MainPage.Navigation.RemovePage(_lastPage);
        }

        /// <summary>
        /// The top area takes a share of the given height: 27% on phones and 37% otherwise. For
        /// example, 800 gives 216 on a phone and 296 on a tablet.
        /// </summary>
        public void SetHeight(double value)
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                TopHeight = (value / 100) * 27;
            }
            else
            {
                TopHeight = (value / 100) * 37;
            }
        }

        async void NetworkModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignored while FetchSettings runs, so its network query results do not move the
            // wizard.
            if (CommandV2.IsGetting) { return; }


            // LANState is handled only while the Ethernet panel is shown, and WANState only while
            // the Wi-Fi panel is. EthernetConnection and WiFiConnection raise those flags.
            if (e.PropertyName == "LANState" && Show_EthernetConnection)
            {
                if ((sender as NetworkModel).LANState == "connected" && Show_EthernetConnection)
                {
                    NetworkStatus = "1";
                    await Task.Delay(5000);


                    //It sometimes takes a moment to get the ipaddress so we need to recheck until we receive it,
                    //once a second, 10 times at most.
                    int tries = 0;
                    do
                    {
                        if (tries++ > 0) await Task.Delay(1000);
                        await NetworkModel.Query_LAN();
                    } while (NetworkModel.LAN_ipaddr == "0.0.0.0" && tries < 10);

                    if (NetworkModel.LAN_ipaddr != "0.0.0.0")
                    {
                        NetworkStatus = "2";
                        ShowNext = true;
                        ShowCancel = false;
                        ShowBack = false;
                    }

                }
                else
                {
                    // Any LANState other than "connected" drops back to status "0", with Cancel
                    // shown and Next hidden.
                    NetworkStatus = "0";
                    ShowNext = false;
                    ShowCancel = true;
                }
            }

            if (e.PropertyName == "WANState" && Show_WiFiConnection)
            {
                if ((sender as NetworkModel).WANState == "connected" && Show_WiFiConnection)
                {
                    // Same wait and retry as the LAN branch, but each round reads the SSID along
                    // with the WAN address.
                    NetworkStatus = "1";
                    await Task.Delay(5000);

                    //It sometimes takes a moment to get the ipaddress so we need to recheck until we receive it,
                    //once a second, 10 times at most.
                    int tries = 0;
                    do
                    {
                        if (tries++ > 0) await Task.Delay(1000);
                        await NetworkModel.Query_WAN();
                        await NetworkModel.Query_SSID();
                    } while (NetworkModel.WAN_ipaddr == "0.0.0.0" && tries < 10);

                    if (NetworkModel.WAN_ipaddr != "0.0.0.0")
                    {
                        NetworkStatus = "2";
                        ShowNext = true;
                        ShowCancel = false;
                        ShowBack = false;
                    }


                }
                else
                {
                    NetworkStatus = "0";
                    ShowNext = false;
                    ShowCancel = true;
                }

                // Runs after every WANState change seen while the Wi-Fi panel is shown. It clears
                // the busy flag that WiFiAccessPointViewModel sets after a connect request.
                GlobalResources.Current.IsBusy = false;

            }
        }

        void EthernetConnection()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowSkip = false;

                if (NetworkModel.LAN_ipaddr == "0.0.0.0")
                {
                    NetworkStatus = "0";
                    ShowNext = false;
                    ShowCancel = true;
                }
                else
                {
                    NetworkStatus = "2";
                    ShowNext = true;
                    ShowCancel = false;
                    ShowBack = false;
                }

                Show_EthernetConnection = true;
            });
        }

        /// <summary>
        /// Only opens the Wi-Fi method panel. Status and Next are set once a method is picked
        /// through EnableWPS or WiFiScan.
        /// </summary>
        void WiFiConnectionMethod()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowSkip = false;
                ShowCancel = true;
                Show_WiFiConnectionMethod = true;
            });
        }

        /// <summary>
        /// The Wi-Fi counterpart of EthernetConnection, based on WAN_ipaddr. It has no command of
        /// its own and is called by EnableWPS and WiFiScan.
        /// </summary>
        void WiFiConnection()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (NetworkModel.WAN_ipaddr == "0.0.0.0")
                {
                    NetworkStatus = "0";
                    ShowNext = false;
                    ShowCancel = true;
                }
                else
                {
                    NetworkStatus = "2";
                    ShowNext = true;
                    ShowCancel = false;
                    ShowBack = false;
                }

                Show_WiFiConnection = true;
            });
        }

        /// <summary>
        /// Returns to the connection-type choice with Skip shown. It runs at construction and from
        /// CancelNetworkCommand.
        /// </summary>
        void ResetNetworkDisplays()
        {
            //Base Displays
            NetworkStatus = "0";
            ShowNext = false;
            ShowCancel = false;
            ShowSkip = true;

            //Connection Types
            Show_NetworkSelection = true;
            Show_EthernetConnection = false;
            Show_WiFiConnectionMethod = false;
            Show_WiFiConnection = false;
        }

        /// <summary>
        /// Raises the Wi-Fi panel before pushing the WPS modal, so WANState changes made while that
        /// modal is open are already handled here.
        /// </summary>
        void EnableWPS()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                WiFiConnection();
                await Application.Current.MainPage.Navigation.PushModalAsync(new WPSEnabled());
            });
        }

        /// <summary>
        /// Same order as EnableWPS, this time for the access point list modal.
        /// </summary>
        void WiFiScan()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                WiFiConnection();
                await Application.Current.MainPage.Navigation.PushModalAsync(new WiFiAccessPoint());
            });
        }

        /// <summary>
        /// Both handlers are attached in the constructor, and every way out of the wizard calls
        /// this.
        /// </summary>
        void Unsubscribe()
        {
            Base.ConnectStateChanged -= ConnectedDevice_StateChanged;
            NetworkModel.Instance.PropertyChanged -= NetworkModel_PropertyChanged;
        }

        /// <summary>
        /// On a BLE disconnect it unsubscribes and starts PopToRootAsync without awaiting it, since
        /// this handler is not async.
        /// </summary>
        protected void ConnectedDevice_StateChanged(object sender, BleConnectState BLEConnectState)
        {
            if (BLEConnectState == BleConnectState.Disconnected)
            {
                //Unsubscribe
                Unsubscribe();

                Application.Current.MainPage.Navigation.PopToRootAsync();

            }
        }
    }
}
