/*
 * Lists Wi-Fi access points from NetworkModel and connects the device to the one the user picks.
 * Construction starts a scan. Selecting an entry routes it by kind: an "other" entry opens the
 * connect form with IsOtherAccessPoint set, an OPEN network connects at once, and any other
 * security opens the form without that flag. The form's commands then call
 * NetworkModel.ConnectToAccessPoint with AccessPointModel. Success sets the global busy flag,
 * shows a toast and closes the modal, and failure goes to Utils.StoreError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Valbedor.BLE;
using Xamarin.Forms;

namespace Valbedor
{
    public class WiFiAccessPointViewModel : BaseViewModel
    {
        NetworkModel networkModel;
        AccessPointModel _accessPointModel;
        ObservableCollection<AccessPointModel> _accessPointList;
        AccessPointModel _selectedAccessPoint;
        /// <summary>
        /// Picker choices. Each entry's index is the number SecurityIntToString turns back into the
        /// same text, so the two lists must change together.
        /// </summary>
        List<string> security = new List<string> { "OPEN", "WEP", "WPA", "WPA2", "WPA/WPA2" };
        int _listHeight;
        bool _showAccessPointConnect;
        bool _isOtherAccessPoint;

        public NetworkModel NetworkModel 
        { 
            get => networkModel;
            set => SetProperty(ref networkModel, value);
        }

        public AccessPointModel AccessPointModel 
        { 
            get => _accessPointModel;
            set => SetProperty(ref _accessPointModel, value);
        }

        /// <summary>
        /// The whole collection is replaced after each scan, so the setter raises the change itself
        /// and bindings pick up the new instance.
        /// </summary>
        public ObservableCollection<AccessPointModel> AccessPointList
        {
            get => _accessPointList;
            set
            {
                _accessPointList = value;
                OnPropertyChanged(nameof(AccessPointList));
            }
        }

        public AccessPointModel SelectedAccessPoint
        {
            get => _selectedAccessPoint;

            set
            {
                SetProperty(ref _selectedAccessPoint, value);

                if (_selectedAccessPoint == null) { return; }

                ConnectToAccessPoint(_selectedAccessPoint);
                // Clearing it re-enters this setter, which stops at the null check, and clears
                // the list's selection too.
                SelectedAccessPoint = null;
            }
        }

        public int ListHeight
        {
            get => _listHeight;
            set => SetProperty(ref _listHeight, value);
        }

        /// <summary>
        /// Raised together with IsOtherAccessPoint by ConnectToAccessPoint, and cleared together
        /// with it by CancelWiFiConnect.
        /// </summary>
        public bool ShowAccessPointConnect
        {
            get => _showAccessPointConnect;
            set 
            { 
                _showAccessPointConnect = value;
                OnPropertyChanged(nameof(ShowAccessPointConnect));
            }
        }

        public bool IsOtherAccessPoint
        {
            get => _isOtherAccessPoint;
            set 
            { 
                _isOtherAccessPoint = value; 
                OnPropertyChanged(nameof(IsOtherAccessPoint));
            }
        }

        public List<string> Security
        {
            get => security;
        }

        //Bindable commands
        public System.Windows.Input.ICommand ConnectWiFiCommand { get; set; }
        public System.Windows.Input.ICommand ConnectWiFiOtherCommand { get; set; }
        public System.Windows.Input.ICommand CancelWiFiConnectCommand { get; set; }
        public System.Windows.Input.ICommand RefreshAPListCommand { get; set; }


        public WiFiAccessPointViewModel()
        {
            AccessPointList = new ObservableCollection<AccessPointModel>();
            AccessPointModel = new AccessPointModel();
            SelectedAccessPoint = new AccessPointModel();
            NetworkModel = NetworkModel.Instance;

            ConnectWiFiCommand = new Command(ConnectToAccessPointSecure);
            ConnectWiFiOtherCommand = new Command(ConnectToAccessPointOther);
            CancelWiFiConnectCommand = new Command(CancelWiFiConnect);
            RefreshAPListCommand = new Command(ScanWiFi);

            ScanWiFi();

        }

        /// <summary>
        /// Clears the shown list, awaits the scan and waits another half second. It then sizes the
        /// list at 60 per entry plus 10 before binding the results. Five access points give 5 * 60
        /// + 10 = 310, and an empty scan gives 10. IsBusy covers the whole run.
        /// </summary>
        private async void ScanWiFi()
        {
            IsBusy = true;
            AccessPointList.Clear();
            var apl = await NetworkModel.ScanWifi();
            await System.Threading.Tasks.Task.Delay(500);
            ListHeight = apl.Count * 60 + 10;

            AccessPointList =  new ObservableCollection<AccessPointModel>(apl);
            IsBusy = false;
        }

        /// <summary>
        /// The picked entry becomes AccessPointModel, the model the form and both connect commands
        /// work on.
        /// </summary>
        async void ConnectToAccessPoint(AccessPointModel ap)
        {
            AccessPointModel = ap;

            if (ap.IsOther)
            {
                IsOtherAccessPoint = true;
                ShowAccessPointConnect = true;
            }
            else if (ap.Security == "OPEN")
            {
                // An OPEN network needs no form, so it connects right away, with the same success
                // and failure handling as the form's commands.
                if (await NetworkModel.ConnectToAccessPoint(AccessPointModel))
                {
                    // This global busy flag is cleared by WizardViewModel when it handles the next
                    // WANState change while its Wi-Fi panel is shown.
                    GlobalResources.Current.IsBusy = true;
                    GlobalResources.Current.ShowToastNotification(false, "Network", $"Attempting Wi-Fi Connection: {AccessPointModel.Ssid}");
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    Utils.StoreError();
                }
            }
            else
            {
                // Every security value other than OPEN opens the form with IsOtherAccessPoint
                // cleared.
                IsOtherAccessPoint = false;
                ShowAccessPointConnect = true;
            }
        }

        async void ConnectToAccessPointSecure()
        {
            // Uses whatever the form left in AccessPointModel, which is the entry stored by
            // ConnectToAccessPoint.
            if (await NetworkModel.ConnectToAccessPoint(AccessPointModel))
            {
                GlobalResources.Current.IsBusy = true;
                GlobalResources.Current.ShowToastNotification(false, "Network", $"Attempting Wi-Fi Connection: {AccessPointModel.Ssid}");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                Utils.StoreError();
            }
        }

        async void ConnectToAccessPointOther()
        {
            // The form gives security as a number. It is turned into the same text that listed
            // entries carry before connecting.
            AccessPointModel.Security = SecurityIntToString(AccessPointModel.SecurityInt);

            if (await NetworkModel.ConnectToAccessPoint(AccessPointModel))
            {
                GlobalResources.Current.IsBusy = true;
                GlobalResources.Current.ShowToastNotification(false, "Network", $"Attempting Wi-Fi Connection: {AccessPointModel.Ssid}");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                Utils.StoreError();
            }
        }

        void CancelWiFiConnect()
        {
            IsOtherAccessPoint = false;
            ShowAccessPointConnect = false;

        }

        /// <summary>
        /// Maps 0 to 4 onto the Security list texts, in order. Any other number leaves the empty
        /// string: 2 gives "WPA", and 7 gives "".
        /// </summary>
        string SecurityIntToString(int value)
        {
            string security = "";

            switch (value)
            {
                case 0:
                    security = "OPEN";
                    break;
                case 1:
                    security = "WEP";
                    break;
                case 2:
                    security = "WPA";
                    break;
                case 3:
                    security = "WPA2";
                    break;
                case 4:
                    security = "WPA/WPA2";
                    break;
            }
            return security;
        }
    }
}
