/*
 * Backs the main control screen. It wires commands to the shared ControlModel and
 * ConfigurationModel singletons, sends device commands and source selections through them, and
 * toggles the source list, top menu and onboarding panels. On construction it starts the global
 * event watcher and shows onboarding if the marker file is missing. It also runs a one-time
 * settings fetch and flags a required update from the major version. FetchSettings queries the
 * device name, the product status and the firmware update status in sequence under shared busy
 * flags, then pops the topmost modal page. The source list and the top menu are kept from being
 * open together.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;

using Valbedor.BLE;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Valbedor.BLE.ControlModel;
using SourceItemModel = Valbedor.BLE.ControlModel.SourceItemModel;

namespace Valbedor
{
    public class ControlViewModel : BaseViewModel
	{
        /// <summary>
        /// Lowest accepted first component of InformationModel.Instance.Version; a version such as
        /// "0.9.2" parses to 0, which is below 1 and sets UpdateRequired.
        /// </summary>
        int minMajorVersion = 1;
        /// <summary>
        /// Set while MSRCommand is awaiting ControlModel.SendMSRCommand; further MSRCommand calls
        /// return at once until it finishes, so taps are dropped rather than queued.
        /// </summary>
        bool AbortSend = false;
        bool SpotifyInstalled;
        bool RoonInstalled;
        /// <summary>
        /// Marker file whose existence means onboarding was dismissed once; DismissOnboarding
        /// writes it and the constructor checks it.
        /// </summary>
        const string Onboarding = "Onboarding.txt";

        public ICommand SendMSRCommand { get; set; }
        public ICommand SendSRCCommand { get; set; }
        public ICommand ShowSourceListCommand { get; set; }
        public ICommand ShowTopMenuCommand { get; set; }
        public ICommand CheckUpdateCommand { get; set; }
        public ICommand OpenSpotifyCommand { get; set; }
        public ICommand OpenRoonCommand { get; set; }
        public ICommand DismissOnboardingCommand { get; set; }
        public ICommand ShowOnboardingCommand { get; set; }

        public ICommand SwipeUpCommand { get; set; }
        public ICommand SwipeDownCommand { get; set; }

        SaveAndLoad FileSaveLoad = new SaveAndLoad();
        private SourceItemModel _selectedSource;
        public SourceItemModel SelectedSource
        {
            get => this._selectedSource;
            // Picking an item runs SourceList_ItemSelected and then resets the property to null.
            // That inner set notifies and returns at the null check, so bound views are left with
            // no selection.
            set
            {
                this._selectedSource = value;
                this.OnPropertyChanged("SelectedSource");
                if (this._selectedSource == null)
                    return;
                SourceList_ItemSelected(_selectedSource);
                SelectedSource = null;
            }
        }

        ControlModel controlModel;
        public ControlModel ControlModel { get => controlModel; set => SetProperty(ref controlModel, value); }

        ConfigurationModel configurationModel;
        public ConfigurationModel ConfigurationModel { get => configurationModel; set => SetProperty(ref configurationModel, value); }

        bool sourceList_IsVisible;
        public bool SourceList_IsVisible { get => sourceList_IsVisible; set => SetProperty(ref sourceList_IsVisible, value); }

        bool topMenu_IsVisible;
        public bool TopMenu_IsVisible { get => topMenu_IsVisible; set => SetProperty(ref topMenu_IsVisible, value); }

        bool onboarding_IsVisible;
        public bool Onboarding_IsVisible { get => onboarding_IsVisible; set => SetProperty(ref onboarding_IsVisible, value); }

        bool updateRequired;
        public bool UpdateRequired { get => updateRequired; set => SetProperty(ref updateRequired, value); }

        public ControlViewModel()
        {
            GlobalResources.Current.StartEventWatcher();

            ConfigurationModel = ConfigurationModel.Instance;
            ControlModel = ControlModel.Instance;

            SendMSRCommand = new Command<string>(MSRCommand);
            SendSRCCommand = new Command<string>(SourceCommand);
            ShowSourceListCommand = new Command(ShowSourceList);
            ShowTopMenuCommand = new Command(ShowTopMenu);
            CheckUpdateCommand = new Command(CheckForUpdate);
            OpenSpotifyCommand = new Command(OpenSpotify);
            OpenRoonCommand = new Command(OpenRoon);
            DismissOnboardingCommand = new Command(DismissOnboarding);
            ShowOnboardingCommand = new Command(ShowOnboarding);
            SwipeUpCommand = new Command(ActionSwipeUp);
            SwipeDownCommand = new Command(ActionSwipeDown);

            // Onboarding is shown on every launch until DismissOnboarding has created the marker
            // file.
            if (!FileSaveLoad.FileExists(Onboarding))
            {
                Onboarding_IsVisible = true;
            }

            SourceList_IsVisible = false;
            FetchSettings();

            // Only the part before the first dot is parsed; "2.0.1" gives 2, which is not below
            // minMajorVersion, so UpdateRequired stays false.
            if (Convert.ToInt32(InformationModel.Instance.Version.Split('.')[0]) < minMajorVersion)
                UpdateRequired = true;
        }

        /// <summary>
        /// Runs at most once per completed fetch: IsFetched_Control skips it after success, and
        /// CommandV2.IsGetting skips it while another fetch is in progress. The three queries run
        /// one after another in this order. The modal pop is queued on the main thread and is not
        /// awaited before the busy flags are cleared.
        /// </summary>
        async void FetchSettings()
        {
            if (GlobalResources.Current.IsFetched_Control)
                return;

            if (CommandV2.IsGetting)
                return;

            CommandV2.IsGetting = true;
            SelectedDeviceModel.Instance.IsFetching = true;
            await ConfigurationModel.Config_GetDeviceName();
            await ControlModel.Query_ProductStatus();
            await QuereyUpdate_Main();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            });

            SelectedDeviceModel.Instance.IsFetching = false;
            CommandV2.IsGetting = false;
            GlobalResources.Current.IsFetched_Control = true;
        }

        public async void GetProductStatus()
        {
            await ControlModel.Query_ProductStatus();
        }

        async void MSRCommand(string cmd)
        {
            if (AbortSend)
                return;

            // For "SB", the panels are adjusted first: when ControlModel.Standby is already true
            // the source list is toggled, and the top menu is hidden before the command is sent.
            if (cmd == "SB")
            {
                if (ControlModel.Standby)
                    ShowSourceList();

                TopMenu_IsVisible = false;
            }

            AbortSend = true;
            await ControlModel.SendMSRCommand(cmd);
            AbortSend = false;
        }

        async void SourceCommand(string cmd)
        {
            await ControlModel.SelectSourceCommand(cmd);
        }

        /// <summary>
        /// Sends the chosen item's Number as the source, then toggles the source list, which closes
        /// it when the pick came from the open list.
        /// </summary>
        async void SourceList_ItemSelected(SourceItemModel selectedSource)
        {
            await ControlModel.SelectSourceCommand(selectedSource.Number);

            ShowSourceList();
        }

        /// <summary>
        /// Opening either panel closes the other, so at most one of the top menu and source list is
        /// open.
        /// </summary>
        void ShowTopMenu()
        {
            SourceList_IsVisible = false;
            TopMenu_IsVisible = !TopMenu_IsVisible;
        }

        void ShowSourceList()
        {
            TopMenu_IsVisible = false;
            SourceList_IsVisible = !SourceList_IsVisible;
        }

        /// <summary>
        /// Swipes only open a panel, and only when the other is closed; they never close anything.
        /// </summary>
        void ActionSwipeUp()
        {
            if (!TopMenu_IsVisible)
                SourceList_IsVisible = true;
        }

        void ActionSwipeDown()
        {
            if (!SourceList_IsVisible)
                TopMenu_IsVisible = true;
        }

        async void ShowOnboarding()
        {
            Onboarding_IsVisible = true;
            TopMenu_IsVisible = false;
        }

        /// <summary>
        /// Hides onboarding and writes the marker only if it is absent, so later dismissals do not
        /// rewrite it.
        /// </summary>
        async void DismissOnboarding()
        {
            Onboarding_IsVisible = false;
            if (!FileSaveLoad.FileExists(Onboarding))
            {
                await FileSaveLoad.SaveTextAsync(Onboarding, "1");
            }
        }

        /// <summary>
        /// Main and Net are checked separately, and any value other than "error" or "latest" counts
        /// as an available update. When both need updating, the message and banner fire twice. A
        /// result with IsError set returns before either check.
        /// </summary>
        async Task QuereyUpdate_Main()
        {
            UpdateCheckModel result = await UpdateModel.Instance.CheckFirmwareUpdate();
            if (result.IsError == true)
                return;

            if (result.Main != "error" && result.Main != "latest")
            {
                MessagingCenter.Send(this, "UpdateAvaliable");
                GlobalResources.Current.ShowUpdateAvalaible();
            }

            if (result.Net != "error" && result.Net != "latest")
            {
                MessagingCenter.Send(this, "UpdateAvaliable");
                GlobalResources.Current.ShowUpdateAvalaible();
            }
        }

        /// <summary>
        /// Pushes the Update page modally on the main thread; the command returns before the push
        /// completes.
        /// </summary>
        void CheckForUpdate()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new Update());
            });
        }

        /// <summary>
        /// Uses IDependencyIsAppInstalled to choose, per platform, between launching the installed
        /// app by its URI scheme and opening its store page. Other platforms open nothing.
        /// Exceptions from the check or the launch are swallowed.
        /// </summary>
        void OpenSpotify()
        {
            try
            {
                SpotifyInstalled = DependencyService.Get<IDependencyIsAppInstalled>().IsSpotifyAppInstalled();

                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (SpotifyInstalled)
                    {
                        Device.OpenUri(new Uri("spotify://"));
                    }
                    else
                    {
                        Device.OpenUri(new Uri("https://itunes.apple.com/app/spotify-music/id324684580"));
                    }
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    if (SpotifyInstalled)
                    {
                        Device.OpenUri(new Uri("spotify:open"));
                    }
                    else
                    {
                        Device.OpenUri(new Uri("market://details?id=com.spotify.music"));
                    }
                }
            }
            catch (Exception)
            {

            }
            // Runs even after a failure; it toggles the top menu, so a launch from the open menu
            // closes it.
            ShowTopMenu();
        }

        void OpenRoon()
        {
            try
            {
                RoonInstalled = DependencyService.Get<IDependencyIsAppInstalled>().IsRoonAppInstalled();

                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (RoonInstalled)
                    {
                        Device.OpenUri(new Uri("roon://"));
                    }
                    else
                    {
                        Device.OpenUri(new Uri("https://itunes.apple.com/app/roon-remote/id1014764083"));
                    }
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    if (RoonInstalled)
                    {
                        // On Android an installed app is launched through the dependency service
                        // rather than a URI.
                        DependencyService.Get<IDependencyIsAppInstalled>().OpenRoon();
                    }
                    else
                    {
                        Device.OpenUri(new Uri("market://details?id=com.roon.mobile"));
                    }
                }
            }
            catch (Exception)
            {

            }
            ShowTopMenu();
        }
    }
}
