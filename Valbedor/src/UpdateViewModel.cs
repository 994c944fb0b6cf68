/*
 * Drives the firmware update modal. On construction it clears the display, waits briefly, and asks
 * UpdateModel whether newer main and net firmware exist, turning the answer into error, available
 * or latest flags. StartUpdate asks the device to begin. From then on, UpdateModel's UpdateStart,
 * UpdateProgress and UpdateEnd changes move the display through its start, progress and end
 * stages, while DeviceStatusModel changes drive the rebooting and booting flags. ExitUpdate
 * detaches both handlers before closing the modal.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.ComponentModel;
using System.Threading.Tasks;
using Valbedor.BLE;

namespace Valbedor
{
    public class UpdateViewModel : BaseViewModel
    {
        //#################################################################//
        //Device Settings
        //#################################################################//
        private UpdateModel updateModel;
        public UpdateModel UpdateModel
        {
            get { return updateModel; }
            set { SetProperty(ref updateModel, value); }
        }

        //#################################################################//
        // Base Items
        //#################################################################//
        // Check For Update
        bool IsLatest_Main;
        /// <summary>
        /// Check_UpdateMain sets IsLatest_Main and IsLatest_Net when that firmware reports
        /// "latest". Both must be true before UpdateCheck_IsLatest is shown.
        /// </summary>
        bool IsLatest_Net;
        /// <summary>
        /// Holds the net version from the last check, so a successful net update can store it in
        /// InformationModel. It stays unset when no newer net firmware was reported.
        /// </summary>
        string Net_Version;

        private bool checkingForUpdate;
        public bool CheckingForUpdate
        {
            get { return checkingForUpdate; }
            set { SetProperty(ref checkingForUpdate, value); }
        }

        private bool updateCheck_IsError;
        public bool UpdateCheck_IsError
        {
            get { return updateCheck_IsError; }
            set { SetProperty(ref updateCheck_IsError, value); }
        }

        private bool updateCheck_IsAvaliable;
        public bool UpdateCheck_IsAvaliable
        {
            get { return updateCheck_IsAvaliable; }
            set { SetProperty(ref updateCheck_IsAvaliable, value); }
        }

        private bool updateCheck_IsLatest;
        public bool UpdateCheck_IsLatest
        {
            get { return updateCheck_IsLatest; }
            set { SetProperty(ref updateCheck_IsLatest, value); }
        }

        private string updateCheck_MainVersion;
        public string UpdateCheck_MainVersion
        {
            get { return updateCheck_MainVersion; }
            set { SetProperty(ref updateCheck_MainVersion, value); }
        }

        private string updateCheck_NetVersion;
        public string UpdateCheck_NetVersion
        {
            get { return updateCheck_NetVersion; }
            set { SetProperty(ref updateCheck_NetVersion, value); }
        }
        private string updateTypeVersion;
        public string UpdateTypeVersion
        {
            get { return updateTypeVersion; }
            set { SetProperty(ref updateTypeVersion, value); }
        }


        // Updating
        bool updating;
        public bool Updating
        {
            get { return updating; }
            set
            {
                updating = value;
                OnPropertyChanged("Updating");
            }
        }
        /// <summary>
        /// IsFUS, IsFUP and IsFUE mark the start, progress and end stages. Each handel_ method sets
        /// one of them true and the other two false. The exception is the end handler on timeout or
        /// error, which leaves all three as they were.
        /// </summary>
        bool isFUS;
        public bool IsFUS { 
            get { return isFUS; }
            set
            {
                isFUS = value;
                OnPropertyChanged("IsFUS");
            }
        }

        bool isFUP;
        public bool IsFUP
        {
            get { return isFUP; }
            set
            {
                isFUP = value;
                OnPropertyChanged("IsFUP");
            }
        }

        bool isFUE;
        public bool IsFUE
        {
            get { return isFUE; }
            set
            {
                isFUE = value;
                OnPropertyChanged("IsFUE");
            }
        }
        /// <summary>
        /// Follows DeviceStatusModel.IsRebooting in both directions.
        /// </summary>
        private bool isBYE;
        public bool IsBYE
        {
            get { return isBYE; }
            set { SetProperty(ref isBYE, value); }
        }

        /// <summary>
        /// The text shown for progress, such as "43%". ResetUI sets it to "-1".
        /// </summary>
        private string updatePercent;
        public string UpdatePercent
        {
            get { return updatePercent; }
            set { SetProperty(ref updatePercent, value); }
        }

        /// <summary>
        /// A fraction: the reported percentage divided by 100.
        /// </summary>
        private double updateProgress;
        public double UpdateProgress
        {
            get { return updateProgress; }
            set { SetProperty(ref updateProgress, value); }
        }

        private bool updateError;
        public bool UpdateError
        {
            get { return updateError; }
            set { SetProperty(ref updateError, value); }
        }

        private bool updateTimeOut;
        public bool UpdateTimeOut
        {
            get { return updateTimeOut; }
            set { SetProperty(ref updateTimeOut, value); }
        }

        /// <summary>
        /// True until progress arrives or StartUpdate succeeds. It becomes true again when an
        /// update ends in timeout or error.
        /// </summary>
        private bool canCancel;

        public bool CanCancel
        {
            get { return canCancel; }
            set { SetProperty(ref canCancel, value); }
        }

        //#################################################################//
        // Commands
        //#################################################################//
        public ICommand StartUpdateCommand { get; set; }
        public ICommand ExitUpdateCommand { get; set; }

        //#################################################################//
        // Class Functions
        //#################################################################//
        public UpdateViewModel() : base()
        {
            // ResetUI only posts its resets to the main thread, so they run later, not before the
            // next line.
            ResetUI();
            UpdateModel = UpdateModel.Instance;

            StartUpdateCommand = new Command(StartUpdate);
            ExitUpdateCommand = new Command(ExitUpdate);

            // Get the latest firmware versions
            Check_UpdateMain();

            // Event 
            UpdateModel.Instance.PropertyChanged += UpdateModel_PropertyChanged;
            // Both handlers stay attached to the shared model instances until ExitUpdate removes
            // them.
            DeviceStatusModel.Instance.PropertyChanged += DeviceStatusModel_PropertyChanged;
        }

        private void ResetUI()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CanCancel = true;
                UpdateCheck_IsError = false;
                UpdateCheck_IsLatest = false;
                UpdateCheck_IsAvaliable = false;
                IsLatest_Main = false;
                IsLatest_Net = false;
                UpdateCheck_IsLatest = false;
                Updating = false;
                IsFUS = false;
                IsFUP = false;
                IsFUE = false;
                IsBusy = false;
                IsBYE = false;
                IsBooting = false;
                UpdatePercent = "-1";
                UpdateError = false;
                UpdateTimeOut = false;
            });
        }
        /// <summary>
        /// The constructor does not await this call, so its results arrive later as property
        /// changes.
        /// </summary>
        public async void Check_UpdateMain()
        {
            await Task.Delay(2500); // let modal draw then Check for Firmware
            if (IsFUS || IsFUP || IsFUE) return; // Let no interrupt the update
            // Main is checked first. A failed request, or a Main of "error", sets the error flag
            // and stops before Net is read. "latest" marks main as current, and any other value is
            // taken as a newer version to offer.
            UpdateCheckModel _firware = await UpdateModel.CheckFirmwareUpdate();

            if (_firware.IsError)
            {
                UpdateCheck_IsError = true;
            }
            else
            {
                switch (_firware.Main)
                {
                    case "latest":
                        IsLatest_Main = true;
                        break;
                    case "error":
                        UpdateCheck_IsError = true;
                        break;
                    default:
                        UpdateCheck_IsAvaliable = true;
                        UpdateCheck_MainVersion = "Main: Version " + _firware.Main;
                        break;
                }
            }
            if (UpdateCheck_IsError) return; // Dont check net due to error
            // Net is read the same way, except that "error" also withdraws any availability
            // already set by Main. Example: Main "latest" with Net "2.1" shows available with the
            // net version and not latest. Main "latest" with Net "latest" shows latest.
            switch (_firware.Net)
            {
                case "error":
                    UpdateCheck_IsAvaliable = false;
                    UpdateCheck_IsError = true;
                    break;
                case "latest":
                    IsLatest_Net = true;
                    break;
                default:
                    UpdateCheck_IsAvaliable = true;
                    UpdateCheck_NetVersion = "Net: Version " + _firware.Net;
                    Net_Version = _firware.Net;
                    break;
            }

            // Is all the update checks are unaviable show as all latest
            if (IsLatest_Main & IsLatest_Net)
            {
                UpdateCheck_IsLatest = true;
            }
        }


        /// <summary>
        /// Update Model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateModel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Each update stage is passed to its handler with the value read from the sender.
            // Other property names are ignored.
            switch (e.PropertyName)
            {
                case "UpdateStart":
                    handel_UpdateStart((sender as UpdateModel).UpdateStart);
                    break;
                case "UpdateProgress":
                    handel_UpdateProgress((sender as UpdateModel).UpdateProgress);
                    break;
                case "UpdateEnd":
                    handel_UpdateEnd((sender as UpdateModel).UpdateEnd);
                    break;
            }
        }
        private void DeviceStatusModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsRebooting":
                    IsBYE = (sender as DeviceStatusModel).IsRebooting;
                    break;
                case "IsBooting":
                    // Booting is only ever set true here. A false value leaves IsBooting as it is,
                    // and only ResetUI clears it.
                    if ((sender as DeviceStatusModel).IsBooting)
                    {
                        IsBooting = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Switches the view from the check result to the updating display: it sets Updating and
        /// hides all three check outcome flags. It posts again even when it is called from inside a
        /// main-thread post.
        /// </summary>
        private void UpdatingDisplayReset(){
            Device.BeginInvokeOnMainThread(() =>
            {
                Updating = true;
                UpdateCheck_IsAvaliable = false;
                UpdateCheck_IsLatest = false;
                UpdateCheck_IsError = false;
            });

        }
        public void handel_UpdateStart(UpdatingModel model)
        {
            Device.BeginInvokeOnMainThread(() => {
                IsFUS = true;
                IsFUP = false;
                IsFUE = false;
                // The update type is passed through Utils.UppercaseFirst and joined with the
                // version to form the heading.
                UpdateTypeVersion = $"{Utils.UppercaseFirst(model.UpdateType)} Version: {model.UpdateVersion}";
                UpdatingDisplayReset();
            });
        }
        public void handel_UpdateProgress(string value)
        {
            // Parsed with the invariant culture before posting. Example: "42.6" gives
            // UpdatePercent "43%", because the "0" format rounds, and UpdateProgress 0.426.
            double progress = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            Device.BeginInvokeOnMainThread(() => {
                IsFUS = false;
                IsFUP = true;
                IsFUE = false;
                UpdatePercent = progress.ToString("0") + "%";
                UpdateProgress = (progress / 100);
                // Once progress is reported, cancelling is no longer offered, and any earlier
                // error or timeout flag is cleared.
                CanCancel = false;
                UpdateError = false;
                UpdateTimeOut = false;
                UpdatingDisplayReset();
            });
        }
        public void handel_UpdateEnd(UpdatingModel model)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // UpdateComplete decides the outcome. "ok" moves to the end stage. "timeout", or
                // any other value, allows cancelling again and raises the matching flag.
                if (model.UpdateComplete == "ok")
                {
                    IsFUS = false;
                    IsFUP = false;
                    IsFUE = true;
                    switch (model.UpdateType)
                    {
                        case "net":
                            // After a successful net update, the device information takes the
                            // version found by Check_UpdateMain. Other update types change nothing
                            // here.
                            InformationModel.Instance.Version_Net = Net_Version;
                            break;
                    }

                    UpdatingDisplayReset();
                }
                else if (model.UpdateComplete == "timeout")
                {
                    CanCancel = true;
                    UpdateTimeOut = true;
                }
                else
                {
                    CanCancel = true;
                    UpdateError = true;
                }
            });
        }

        // Command Based functions
        private async void StartUpdate()
        {
            IsBusy = true; // Only prevents BASE to check for update
            // CanCancel is cleared only when UpdateModel.StartUpdate reports success. On failure,
            // IsBusy stays set.
            if (await UpdateModel.StartUpdate())
            {
                CanCancel = false;
            }
        }

        private void ExitUpdate()
        {
            // The handlers are removed before the modal closes, so the shared models stop calling
            // into this instance.
            UpdateModel.Instance.PropertyChanged -= UpdateModel_PropertyChanged;
            DeviceStatusModel.Instance.PropertyChanged -= DeviceStatusModel_PropertyChanged;
            Device.BeginInvokeOnMainThread(async () => {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            });
        }
    }
}
