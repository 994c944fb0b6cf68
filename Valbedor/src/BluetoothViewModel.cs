/*
 * Reads the paired-device list from the shared BluetoothDevicesModel singleton into an observable
 * collection, and runs connect, disconnect and forget actions on its rows through that same model.
 * Results come back two ways: the awaited boolean from each model call, and DeviceConnectedEvent
 * or DeviceDisconnectEvent, which update rows matched by address. A failed call usually falls back
 * to re-reading the whole list with RefreshPairedList. The event handlers are attached in the
 * constructor and stay attached until ExitBluetooth removes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Valbedor.BLE;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// Lists paired Bluetooth sources and drives connect, disconnect and forget actions on them,
    /// with state updated by events from the shared BluetoothDevicesModel.
    /// </summary>
    public class BluetoothViewModel : BaseViewModel
    {
        private string HardwareDeviceName;
        private ConfigurationModel configurationModel;
        private ControlModel controlModel;
        private BluetoothDevicesModel bluetoothDevicesModel;
        /// <summary>
        /// Each load replaces this with a new collection instead of editing it in place, so row
        /// objects from an earlier load are not the ones shown after a refresh.
        /// </summary>
        private ObservableCollection<BluetoothPairedModel> bluetoothPairedDevices;
        private BluetoothPairedModel selectedPairedDevice;
        /// <summary>
        /// The row an action targets. Connect, disconnect and forget read its Address and set its
        /// IsBusy spinner.
        /// </summary>
        private BluetoothPairedModel actionDevice;
        /// <summary>
        /// Set by both loaders as 60 per row plus 10, so three paired devices give 190 and an empty
        /// list gives 10.
        /// </summary>
        private int listHeight;
        private bool showPairedDeviceOptions;
        private bool showBluetoothOptions;
        private bool showNoPairedDevices;
        /// <summary>
        /// Both loaders set this on an empty list, but only GetPairedDevices sets it back to false.
        /// </summary>
        private bool nothingPaired;

        public ConfigurationModel ConfigurationModel
        {
            get => configurationModel;
            set => SetProperty(ref configurationModel, value, nameof(ConfigurationModel));
        }

        public ControlModel ControlModel
        {
            get => controlModel;
            set => SetProperty(ref controlModel, value, nameof(ControlModel));
        }

        public BluetoothDevicesModel BluetoothDevicesModel
        {
            get => bluetoothDevicesModel;
            set => SetProperty(ref bluetoothDevicesModel, value, nameof(BluetoothDevicesModel));
        }

        public ObservableCollection<BluetoothPairedModel> BluetoothPairedDevices
        {
            get => bluetoothPairedDevices;
            set
            {
                // Raises the change on every assignment, with no comparison to the old value, so
                // the list rebinds to each new collection.
                bluetoothPairedDevices = value;
                OnPropertyChanged(nameof(BluetoothPairedDevices));
            }
        }

        public BluetoothPairedModel SelectedPairedDevice
        {
            get => selectedPairedDevice;
            set
            {
                SetProperty(ref selectedPairedDevice, value, nameof(SelectedPairedDevice));

                // Any non-null assignment is cleared straight after SetProperty, so a tapped row
                // never stays selected and tapping it again still raises the change. The UI
                // receives the new value; the backing field then holds null.
                if (selectedPairedDevice is BluetoothPairedModel)
                {
                    selectedPairedDevice = null;
                }
            }
        }

        public BluetoothPairedModel ActionDevice
        {
            get => actionDevice;
            set => SetProperty(ref actionDevice, value, nameof(ActionDevice));
        }
   
        public int ListHeight
        {
            get => listHeight;
            set => SetProperty(ref listHeight, value, nameof(ListHeight));
        }

        public bool ShowPairedDeviceOptions
        {
            get => showPairedDeviceOptions;
            set => SetProperty(ref showPairedDeviceOptions, value, nameof(ShowPairedDeviceOptions));
        }

        public bool ShowBluetoothOptions
        {
            get => showBluetoothOptions;
            set => SetProperty(ref showBluetoothOptions, value, nameof(ShowBluetoothOptions));
        }
        
        public bool ShowNoPairedDevices
        {
            get => showNoPairedDevices;
            set => SetProperty(ref showNoPairedDevices, value, nameof(ShowNoPairedDevices));
        }

        public bool NothingPaired
        {
            get => nothingPaired;
            set => SetProperty(ref nothingPaired, value, nameof(NothingPaired));
        }

        /// <summary>
        /// All commands are assigned once in the constructor.
        /// </summary>
        public ICommand RefreshPairedDevicesCommand { get; set; }
        public ICommand ConnectToPairedCommand { get; set; }
        public ICommand ConnectToPairedToggleCommand { get; set; }
        public ICommand DisconnectPairedDeviceCommand { get; set; }
        public ICommand ForgetPairedDeviceCommand { get; set; }
        public ICommand ForgetAllPairedCommand { get; set; }

        public ICommand ShowPairedDeviceOptionsCommand { get; set; }
        public ICommand ShowBluetoothOptionsCommand { get; set; }
        public ICommand ExitCommand { get; set; }

        //#########################################################################################
        public BluetoothViewModel()
        {
            // Instance of these Models
            BluetoothDevicesModel = BluetoothDevicesModel.Instance;
            ConfigurationModel = ConfigurationModel.Instance;
            // These are shared singletons, so state changed here is seen by any other view model
            // holding the same instances.
            ControlModel = BLE.ControlModel.Instance;

            // Empty proparties
            SelectedPairedDevice = new BluetoothPairedModel();
            // Starts as an empty model, so ActionDevice is never null before a row has been
            // chosen.
            ActionDevice = new BluetoothPairedModel();
            // Gives the event handlers and the Clear in GetPairedDevices a collection to work on
            // before the first load.
            BluetoothPairedDevices = new ObservableCollection<BluetoothPairedModel>();

            // Commands
            RefreshPairedDevicesCommand = new Command(GetPairedDevices);

            ConnectToPairedCommand = new Command<BluetoothPairedModel>(ConnectToPaired);
            // The Command<T> commands get the tapped row as their parameter.
            ConnectToPairedToggleCommand = new Command<BluetoothPairedModel>(ConnectToPairedToggle);
            DisconnectPairedDeviceCommand = new Command(DisconnectPairedDevice);
            ForgetPairedDeviceCommand = new Command(ForgetPairedDevice);
            ForgetAllPairedCommand = new Command(ForgetAllPairedDevices);

            ShowPairedDeviceOptionsCommand = new Command<BluetoothPairedModel>(PairedDeviceOptions);
            // The string parameter is ignored by BluetoothOptions.
            ShowBluetoothOptionsCommand = new Command<string>(BluetoothOptions);

            ExitCommand = new Command(ExitBluetooth);

            // Initial values
            ShowPairedDeviceOptions = false;
            ShowBluetoothOptions = false;
            NothingPaired = false;

            // Used by ForgetAllPairedDevices to skip the entry whose friendly name matches this
            // phone.
            HardwareDeviceName = DependencyService.Get<IDependencyDeviceName>().GetDeviceName();

            // Start Bluetooth Events Interface
            BluetoothDevicesModel.DeviceConnectedEvent += BluetoothDevicesModel_DeviceConnectedEvent;
            // Both events report on any device; the handlers pick the row by address.
            BluetoothDevicesModel.DeviceDisconnectEvent += BluetoothDevicesModel_DeviceDisconnectEvent;
        }

        //#########################################################################################
        /// <summary>
        /// Parse paired devices list
        /// </summary>
        public async void GetPairedDevices()
        {
            ShowBluetoothOptions = false;
            NothingPaired = false;

            IsBusy = true;
            // Empties the shown list while the model call is awaited; the collection is then
            // replaced, not refilled.
            BluetoothPairedDevices.Clear();

            // IsBusy stays true for the whole wait.
            List<BluetoothPairedModel> pairedList = await BluetoothDevicesModel.GetPairedDevices();

            // Adjust List Height
            ListHeight = pairedList.Count * 60 + 10;

            // add items
            BluetoothPairedDevices = new ObservableCollection<BluetoothPairedModel>(pairedList);

            // Show no devices found
            if (BluetoothPairedDevices.Count == 0)
            {
                NothingPaired = true;
            }

            IsBusy = false;
        }

        //#########################################################################################
        private async void ConnectToPaired(BluetoothPairedModel dev)
        {
            // Set before the check, so both the options panel and the connect steps below target
            // this row.
            ActionDevice = dev;
            
            // If active, bring up options
            if (ActionDevice.IsConnected)
            {
                // Tapping an already connected device opens or closes the options panel instead of
                // reconnecting.
                PairedDeviceOptions(ActionDevice);
                return;
            }

            // Connect button pressed
            ActionDevice.IsBusy = true;

            // Disconnect other paired devices
            foreach (var item in BluetoothPairedDevices)
            {
                // Every connected row is disconnected first, one awaited call at a time, so at
                // most one source is connected when the new connect starts.
                if (item.IsConnected)
                {
                    // A failed disconnect reloads the list but does not stop the connect attempt.
                    if (!await BluetoothDevicesModel.DisconnectPariedDevice(item.Address))
                    {
                        // The refresh is not awaited. It replaces the property with a new
                        // collection rather than changing this one, so the loop keeps enumerating
                        // the old instance.
                        RefreshPairedList();
                    }
                }
            }

            // Gives the device a short pause between disconnecting and connecting.
            await Task.Delay(500);

            // Connect onboard device to cast
            if ( !await BluetoothDevicesModel.ConnectPariedDevice(ActionDevice.Address))
            {
                // On success IsBusy stays set until DeviceConnectedEvent clears it for this
                // address. Only failure clears it here.
                ActionDevice.IsBusy = false;

                // Alert user that connection error occured
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // BeginInvokeOnMainThread queues the alert on the UI thread and does not wait
                    // for it to close.
                    await (Application.Current.MainPage).DisplayAlert("Connection Unsuccessful", "Failed to Connect Device", "OK");
                });

                // Runs right after queuing the alert, so the list reloads while the alert is still
                // showing.
                RefreshPairedList();
            }
           
        }
        //#########################################################################################
        private async void ConnectToPairedToggle(BluetoothPairedModel dev)
        {
            ActionDevice = dev;

            // If active, bring up options
            if (ActionDevice.IsConnected)
            {
                // Connect button pressed
                ActionDevice.IsBusy = true;
                // For a connected row this selects "BT" as the audio input instead of opening the
                // options panel. A failure only triggers a reload.
                if (!await ControlModel.SelectAudioInputCommand("BT"))
                {
                    RefreshPairedList();
                }
                ActionDevice.IsBusy = false;

                return;
            }

            // Disconnect other paired devices
            foreach (var item in BluetoothPairedDevices)
            {
                if (item.IsConnected)
                {
                    if (!await BluetoothDevicesModel.DisconnectPariedDevice(item.Address))
                    {
                        RefreshPairedList();
                    }
                }
            }

            // Connect button pressed
            ActionDevice.IsBusy = true;

            // Waits 750 ms here, where ConnectToPaired waits 500 ms.
            await Task.Delay(750);

            // Connect onboard device to cast
            if (!await BluetoothDevicesModel.ConnectPariedDevice(ActionDevice.Address))
            {
                // Unlike ConnectToPaired, this reloads before queuing the alert.
                RefreshPairedList();

                // Alert user that connection error occured
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await (Application.Current.MainPage).DisplayAlert("Connection Unsuccessful", "Failed to Connect Device", "OK");
                });
            }

            // Clears the spinner on both outcomes, so this path does not wait for
            // DeviceConnectedEvent to do it.
            ActionDevice.IsBusy = false;
        }

        //#########################################################################################
        private void PairedDeviceOptions(BluetoothPairedModel dev)
        {
            // Each call toggles the panel, so a second tap on the same device closes it.
            // ActionDevice changes only when the panel opens.
            ShowPairedDeviceOptions = !ShowPairedDeviceOptions;

            // If selected, open dialog
            if (ShowPairedDeviceOptions)
            {
                ActionDevice = dev;
            }
        }

        //#########################################################################################
        private async void DisconnectPairedDevice()
        {
            // Disconnect button response
            ActionDevice.IsBusy = true;

            // Closes the options panel before the awaited call, so it is hidden while the
            // disconnect runs.
            ShowPairedDeviceOptions = false;

            // On success IsBusy stays set until DeviceDisconnectEvent clears it for this address.
            if (!await BluetoothDevicesModel.DisconnectPariedDevice(ActionDevice.Address))
            {
                ActionDevice.IsBusy = false;
                Utils.CommandError();
                RefreshPairedList();
            }
        }

        //#########################################################################################
        private async void ForgetPairedDevice()
        {
            // Forget button response
            ActionDevice.IsBusy = true;

            ShowPairedDeviceOptions = false;

            // On success IsBusy is not cleared; after the delay the reload replaces the row that
            // carries it.
            if (await BluetoothDevicesModel.ForgetPairedDevice(ActionDevice.Address))
            {
                // Waits 3 s after a successful forget so the refreshed list no longer shows the
                // device.
                await Task.Delay(3000);
                RefreshPairedList();
            }
            else
            {
                // Clears the spinner, reports through Utils.CommandError, then reloads to show the
                // real state.
                ActionDevice.IsBusy = false;
                Utils.CommandError();
                RefreshPairedList();
            }
        }

        //#########################################################################################
        private async void ForgetAllPairedDevices()
        {
            // Forget all devices
            foreach (var item in BluetoothPairedDevices)
            {
                // Do not Forget yourself
                if (item.FriendlyName != HardwareDeviceName)
                {
                    // Set inside the loop, so it turns on only if at least one row has a name
                    // other than this phone's.
                    IsBusy = true;

                    // A failed forget is skipped with no message. The 1 s pause follows each
                    // successful forget only.
                    if (await BluetoothDevicesModel.ForgetPairedDevice(item.Address))
                    {
                        await Task.Delay(1000);
                    }
                }
            }

            IsBusy = false;
            // The reload is not awaited, so the options panel closes before the new list arrives.
            RefreshPairedList();
            ShowBluetoothOptions = false;
        }

        //#########################################################################################
        private async void RefreshPairedList()
        {
            // Same load as GetPairedDevices, but without IsBusy, without the early Clear and
            // without resetting NothingPaired.
            List<BluetoothPairedModel> pairedList = await BluetoothDevicesModel.GetPairedDevices();

            // Adjust List Height
            ListHeight = pairedList.Count * 60 + 10;

            // add items
            BluetoothPairedDevices = new ObservableCollection<BluetoothPairedModel>(pairedList);

            if (BluetoothPairedDevices.Count == 0)
            {
                NothingPaired = true;
            }
        }

        //#########################################################################################
        private void BluetoothDevicesModel_DeviceConnectedEvent(object sender, BluetoothPairedModel e)
        {
            // On Connect/Disconnect event from a paired device
            // Parse through current paired list
            // Enable correct connection status in that list
            foreach (var item in BluetoothPairedDevices)
            {
                // Check params :  fixes null reference address
                if (string.IsNullOrEmpty(e.Address))
                {
                    // The check sits inside the loop, so an empty address shows the alert only
                    // when the list has at least one row, and the return stops at the first row.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Connection Unsuccessful", "Make sure the device is turned on and in range.", "OK");
                        RefreshPairedList();
                    });
                    return;
                }

                // Only the row whose address matches is updated, and its busy spinner is cleared.
                if (item.Address == e.Address)
                {
                    item.IsBusy = false;
                    // IsConnected is copied from the event, so this event can also mark a row as
                    // not connected.
                    item.IsConnected = e.IsConnected;
                }
            }
        }

        //#########################################################################################
        private void BluetoothDevicesModel_DeviceDisconnectEvent(object sender, string e)
        {
            // Rows with any other address are left as they are.
            foreach (var item in BluetoothPairedDevices)
            {
                // Disconnect
                if (item.Address == e)
                {
                    item.IsBusy = false;
                    item.IsConnected = false;
                }
            }
        }

        //#########################################################################################
        private void BluetoothOptions(string value)
        {
            // Each call flips the panel, whatever value is passed.
            ShowBluetoothOptions = !ShowBluetoothOptions;
        }

        //#########################################################################################
        private async void ExitBluetooth()
        {
            // Stop Bluetooth Events Interface
            BluetoothDevicesModel.DeviceConnectedEvent -= BluetoothDevicesModel_DeviceConnectedEvent;
            // Removed before the page closes, so later events no longer update this instance or
            // its rows.
            BluetoothDevicesModel.DeviceDisconnectEvent -= BluetoothDevicesModel_DeviceDisconnectEvent;

            // Exit Bluetooth Page
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        
    }
}
