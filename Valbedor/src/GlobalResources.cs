/*
 * Holds the app-wide state that the connected-device screens share through one instance reached
 * via Current. That state covers the busy, saving, booting and updating flags, the update and
 * toast banners, and a log of BLE traffic. StartEventWatcher attaches handlers to the device
 * status, network and update models and to Base's connection and receive events. A Disconnected
 * state detaches them all, pops the page and clears the state, so the watcher can be started again
 * for the next device. Most bound flags are changed through Device.BeginInvokeOnMainThread, so
 * they change on the main thread whichever thread calls.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.ComponentModel;
using System.Threading.Tasks;
using Valbedor.BLE;
using System.Collections.ObjectModel;

namespace Valbedor
{
    public class GlobalResources : BaseViewModel
    {
        /// <summary>
        /// Created once, when the class is first used. The constructor is private, so every caller
        /// shares this instance and its event subscriptions.
        /// </summary>
        private static GlobalResources current = new GlobalResources();

        public static GlobalResources Current { get { return current; } }


        // Flags to track
        public bool IsFetched_Confuguration;
        public bool IsFetched_Advanced;
        public bool IsFetched_Control;
        /// <summary>
        /// True while the handlers from StartEventWatcher are attached. StartEventWatcher sets it
        /// and ConnectedDevice_StateChanged clears it, which keeps the handlers from being attached
        /// twice.
        /// </summary>
        private bool EventWatcherRunning;

        // Commands
        public ICommand DismissUpdateCommand { get; set; }
        public ICommand ShowUpdateCommand { get; set; }
        public ICommand DisconnectCommand { get; set; }

        public ICommand DevCommand { get; set; }
        public ICommand SendTestCommand { get; set; }
        public ICommand ClearLogCommand { get; set; }
        public ICommand StoreCommand { get; set; }
        public ICommand ShowDevCommand { get; set; }

        //#################################################################//
        // Models
        //#################################################################//

        // Network Model
        private NetworkModel networkModel;
        public NetworkModel NetworkModel
        {
            get { return networkModel; }
            set { SetProperty(ref networkModel, value); }
        }

        // Is Updaing 
        private bool isUpdating;
        public bool IsUpdating
        {
            get { return isUpdating; }
            set { SetProperty(ref isUpdating, value); }
        }

        /// <summary>
        /// Wires the commands to their handlers and creates CommsLog before anything can be logged,
        /// since UpdateLog, ClearLog and the receive handler all assume it is not null.
        /// NetworkModel is bound to the shared NetworkModel.Instance, so views see the same object
        /// the event watcher listens to.
        /// </summary>
        private GlobalResources() : base()
        {
            DismissUpdateCommand = new Command(DismissUpdateAvaliable);
            ShowUpdateCommand = new Command(ShowUpdateModal);

            // Device - Events
            DisconnectCommand = new Command(DisconnectDevice);

            // Network Model
            NetworkModel = NetworkModel.Instance;


            // System
            ClearLogCommand = new Command<string>(ClearLog);

            // Development
            ShowDevCommand = new Command(ShowDevelopment);
            DevCommand = new Command<string>(DevCommandToSend);
            CommsLog = new ObservableCollection<Comms>();
        }

        /// <summary>
        /// Start Event Watcher
        /// </summary>
        public void StartEventWatcher()
        {
            // Returns early when the watcher is already running. Subscribing again would make each
            // handler run twice per event, and the disconnect path would then remove only one
            // copy.
            if (EventWatcherRunning) return;
            DeviceStatusModel.Instance.PropertyChanged += DeviceStatus_PropertyChanged;
            NetworkModel.Instance.PropertyChanged += NetworkModel_PropertyChanged;
            Base.ConnectStateChanged += ConnectedDevice_StateChanged;
            Base.ReceivedEvent += Characteristic_Recieved;
            UpdateModel.Instance.PropertyChanged += UpdateModel_PropertyChanged;
            
            // Setup a switch to only start it once
            EventWatcherRunning = true;
        }

        //#################################################################//
        //Background Events
        //#################################################################//

        public void ResetFetched(){
            // Clears all three fetched flags together. The disconnect path calls this so that a
            // new connection starts with nothing marked as fetched.
            IsFetched_Confuguration = false;
            IsFetched_Advanced = false;
            IsFetched_Control = false;
        }

        /// <summary>
        /// ShowIsFetching, ShowIsSaving and ShowIsUpdating only post the assignment to the main
        /// thread. The flag therefore changes later, not before the method returns.
        /// </summary>
        public void ShowIsFetching(bool state)
        {
            Device.BeginInvokeOnMainThread(() => {
                IsFetching = state;
            });
        }
        public void ShowIsSaving(bool state)
        {
            Device.BeginInvokeOnMainThread(() => {
                IsSaving = state;
            });
        }

        public void ShowIsUpdating(bool state)
        {
            Device.BeginInvokeOnMainThread(() => {
                IsUpdating = state;
            });
        }
        public void ShowUpdateAvalaible()
        {
            // Checked before posting, so a banner that is already shown does not queue another
            // assignment.
            if (!UpdateNotification_IsVisible)
            {
                Device.BeginInvokeOnMainThread(() => {
                    UpdateNotification_IsVisible = true;
                });
            }
        }
        /// <summary>
        /// Hides the update banner first, then pushes the Update page as a modal over the current
        /// main page.
        /// </summary>
        private void ShowUpdateModal(object obj)
        {
            Device.BeginInvokeOnMainThread(async () => {
                UpdateNotification_IsVisible = false;
                await Application.Current.MainPage.Navigation.PushModalAsync(new Update());
            });
        }
        private void DismissUpdateAvaliable(object obj)
        {
            Device.BeginInvokeOnMainThread(() => {
                UpdateNotification_IsVisible = false;
            });
        }


        /// <summary>
        /// Counts the notices asked for, so an older notice's timer leaves a newer one showing.
        /// </summary>
        private int toastNumber;

        /// <summary>
        /// A title of "Store" is replaced by a success or failure title chosen from state. Any
        /// other title is shown as given, and state is also copied into ToastNotification_IsSet.
        /// </summary>
        public void ShowToastNotification(bool state, string title, string message){

            if (title == "Store")
            {
                title = state ? "Store Successful." : "Store Failed!";
            }
            Device.BeginInvokeOnMainThread(async () => {
                // Example: notice 1 is showing when notice 2 arrives. Notice 2 hides the banner,
                // waits 1.2 s and shows its own text. When notice 1's 3.7 s run out, toastNumber
                // is 2 rather than 1, so notice 1 leaves notice 2 up, and notice 2 hides itself
                // 3.7 s after it appeared.
                int toast = ++toastNumber;
                // Hides whatever is showing and waits 1.2 s. It repeats while another notice has
                // made the banner visible during that gap, so each notice appears only after a
                // pause with nothing shown.
                do
                {
                    ToastNotification_IsVisible = false;
                    await Task.Delay(1200);
                }
                while (ToastNotification_IsVisible);
                ToastNotification_IsVisible = true;
                ToastNotification_Title = title;
                ToastNotification_Message = message;
                ToastNotification_IsSet = state;
                // Each notice stays up for 3.7 s; a newer notice that came meanwhile is left for
                // its own timer.
                await Task.Delay(3700);
                if (toast == toastNumber)
                    ToastNotification_IsVisible = false;
            });
        }

        /// <summary>
        /// Only starts the BLE disconnect. The page and state reset happen in
        /// ConnectedDevice_StateChanged when Base raises a Disconnected state.
        /// </summary>
        public async void DisconnectDevice(){
            await Base.BleDisconnectDevice();
        }

        public void DeviceStatus_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                // Only IsBooting is handled. The saving indicator is cleared at once; after 700 ms
                // the booting flag is copied from the sender and the updating indicator is hidden.
                case "IsBooting":
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (IsSaving)
                        {
                            IsSaving = false;
                        }
                        await Task.Delay(700);
                        IsBooting = (sender as DeviceStatusModel).IsBooting;
                        ShowIsUpdating(false);
                    });
                    break;
            }
        }

        public async void NetworkModel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Network changes are ignored while a CommandV2 get is running, such as the source
            // configuration fetch, so the queries here do not interleave with it.
            if (CommandV2.IsGetting) return;
            switch (e.PropertyName)
            {
                case "LANState":
                    if ((sender as NetworkModel).LANState == "connected")
                    {
                        ShowToastNotification(true, "Network", "Ethernet Connected");
                        await Task.Delay(5000);
                        // Asked again once a second until the address comes, 10 times at most.
                        int tries = 0;
                        do
                        {
                            if (tries++ > 0) await Task.Delay(1000);
                            await NetworkModel.Query_LAN();
                        }
                        while (NetworkModel.LAN_ipaddr == "0.0.0.0" && tries < 10);
                        // One more LAN query after the loop so the remaining LAN fields are
                        // refreshed once the address is settled.
                        await NetworkModel.Query_LAN();
                    }
                    else
                    {
                        ShowToastNotification(false, "Network", "Ethernet Disconnected");
                        await NetworkModel.Query_LAN();
                    }
                    break;

                case "WANState":
                    if ((sender as NetworkModel).WANState == "connected")
                    {
                        ShowToastNotification(true, "Network", "Wi-Fi Connected");
                        await Task.Delay(5000); // Work control takes some time to get IP address from AP.
                        // Asked again once a second until the address comes, 10 times at most.
                        int tries = 0;
                        do
                        {
                            if (tries++ > 0) await Task.Delay(1000);
                            // The SSID is queried on each pass along with the WAN address, so the
                            // network name is current when the loop ends.
                            await NetworkModel.Query_WAN();
                            await NetworkModel.Query_SSID();
                        }
                        while (NetworkModel.WAN_ipaddr == "0.0.0.0" && tries < 10);
                    }
                    else
                    {
                        ShowToastNotification(false, "Network", "Wi-Fi Disconnected");
                        await Task.Delay(5000);
                        await NetworkModel.Query_WAN();
                        await NetworkModel.Query_SSID();
                    }
                    // IsBusy is cleared after every WANState change, whichever way it went.
                    // LANState changes leave it as it was.
                    IsBusy = false;
                    break;
            }
        }

        private void UpdateModel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UpdateProgress":
                    // UpdateProgress is a string parsed with the invariant culture, so "99.5"
                    // reads as 99.5 on any device locale. A value below 100 shows the updating
                    // indicator; 100 or more hides it.
                    if (Convert.ToDouble((sender as UpdateModel).UpdateProgress, System.Globalization.CultureInfo.InvariantCulture) < 100)
                    {
                        ShowIsUpdating(true);
                    }
                    else
                    {
                        ShowIsUpdating(false);
                    }
                    break;
                // UpdateEnd hides the indicator whatever the outcome, even when progress stopped
                // below 100.
                case "UpdateEnd":
                    ShowIsUpdating(false);
                    break;
            }
        }

        /// <summary>
        /// Acts only on Disconnected. It detaches the same five handlers that StartEventWatcher
        /// attached and clears EventWatcherRunning, so the next StartEventWatcher call attaches
        /// them again instead of returning early.
        /// </summary>
        protected void ConnectedDevice_StateChanged(object sender, BleConnectState BLEConnectState)
        {
            if (BLEConnectState == BleConnectState.Disconnected)
            {
                DeviceStatusModel.Instance.PropertyChanged -= DeviceStatus_PropertyChanged;
                NetworkModel.Instance.PropertyChanged -= NetworkModel_PropertyChanged;
                Base.ConnectStateChanged -= ConnectedDevice_StateChanged;
                Base.ReceivedEvent -= Characteristic_Recieved;
                UpdateModel.Instance.PropertyChanged -= UpdateModel_PropertyChanged;
                EventWatcherRunning = false;
                if (Device.RuntimePlatform == Device.iOS)
                {
                   DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
                }
                // The pop is posted to the main thread, and the resets below run without waiting
                // for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                });

                // Reset Update UI
                ResetFetched();
                // These flags are set directly, not through the Show methods, so they change on
                // the thread that raised the state event.
                IsSaving = false;
                IsBooting = false;
                IsFetching = false;
                IsUpdating = false;
                UpdateNotification_IsVisible = false;
                CommsLog.Clear();
            }
        }


        //#################################################################//
        // Dev
        //#################################################################//

        // Received and Sent values
        private ObservableCollection<Comms> _commsLog;

        /// <summary>
        /// The setter raises CommsLog by hand, while items added to the collection raise the
        /// collection's own change events. Bindings therefore see both a replaced collection and
        /// added items.
        /// </summary>
        public ObservableCollection<Comms> CommsLog
        {
            get
            {
                return _commsLog;
            }
            set
            {
                _commsLog = value;
                OnPropertyChanged("CommsLog");
            }
        }

        int devTapCount;
        /// <summary>
        /// Logs outgoing text as "Sent: " with the local time. Only DevCommandToSend calls it;
        /// received values are logged in Characteristic_Recieved.
        /// </summary>
        private void UpdateLog(string value)
        {
            CommsLog.Add(new Comms { Command = value, SendReceive = "Sent: ", DateTimeNow = DateTime.Now });
            scrollLog();
        }
        private void ClearLog(string obj)
        {
            CommsLog.Clear();
        }

        private void scrollLog()
        {
            var currentItem = CommsLog[CommsLog.Count - 1];
        }

        /// <summary>
        /// Every eighth tap opens the Development page as a modal and resets the count. The count
        /// is not cleared on disconnect, so it carries over between connections.
        /// </summary>
        private void ShowDevelopment()
        {
            devTapCount++;
            if (devTapCount == 8)
            {
                devTapCount = 0;
                Application.Current.MainPage.Navigation.PushModalAsync(new Development());
            }
        }
        private async void DevCommandToSend(string value)
        {
            // The command is logged before the send is awaited, so it appears in the log even when
            // the send throws.
            UpdateLog(value);
            await Base.BleSendCommand(value);
        }

        //#################################################################//
        // Event Handling
        //#################################################################//

        protected void Characteristic_Recieved(object sender, string value)
        {
                // Each value from Base.ReceivedEvent is appended with "Received: " and the local
                // time, in arrival order and interleaved with the sent entries.
                CommsLog.Add(new Comms
                {
                    Command = value,
                    SendReceive = "Received: ",
                    DateTimeNow = DateTime.Now
                });
                scrollLog();
        }
    }
}
