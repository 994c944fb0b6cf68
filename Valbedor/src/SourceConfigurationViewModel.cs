/*
 * Loads the shared source configuration when constructed and lets the user pick a source, toggle
 * an overview, and leave with or without storing. The fetch takes the static CommandV2.IsGetting
 * flag so it does not run alongside another get. A store reports its result to other pages through
 * MessagingCenter under "StoreResponse".
 */
using System;
using System.Windows.Input;
using Valbedor.BLE;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Valbedor
{
    public class SourceConfigurationViewModel : BaseViewModel
    {
        private SourceConfigurationModel sourceConfigurationModel;
        public SourceConfigurationModel SourceConfigurationModel
        {
            get { return sourceConfigurationModel; }
            set
            {
                SetProperty(ref sourceConfigurationModel, value);
            }
        }

        // Selected Source
        private SourceItemModel selectedSource;
        public SourceItemModel SelectedSource
        {
            get { return selectedSource; }
            set
            {
                SetProperty(ref selectedSource, value);
                // Every assignment, even one that sets the same source again, copies the source's
                // Number into ConfiguringSource. The value must not be null, because its Number is
                // read.
                ConfigureSelectedSource(selectedSource);
            }
        } 

        // Selected Source
        private string configuringSource;
        public string ConfiguringSource
        {
            get { return configuringSource; }
            set
            {
                SetProperty(ref configuringSource, value);
            }
        }

        private bool showOverview;
        public bool ShowOverview
        {
            get { return showOverview; }
            set
            {
                SetProperty(ref showOverview, value);
            }
        }
        public ICommand ConfigOverviewCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public SourceConfigurationViewModel() : base()
        {
            SourceConfigurationModel = SourceConfigurationModel.Instance;
            ConfigOverviewCommand = new Command(ConfigOverview);
            ExitCommand = new Command(Exit);
            // The fetch is started but not awaited, so the constructor returns with IsBusy true
            // and the model fills in later.
            FetchSorceConfiguration();
        }
        public async void FetchSorceConfiguration()
        {
            // Busy until fetched; a CommandV2 get that is running finishes first.
            IsBusy = true;
            while (CommandV2.IsGetting) await Task.Delay(250);
            // Set once no other get is running. While it is set, GlobalResources ignores
            // NetworkModel changes; it is cleared once the configuration has been read.
            CommandV2.IsGetting = true;
            await SourceConfigurationModel.Config_GetSourceConfig();
            IsBusy = false;
            CommandV2.IsGetting = false;
        }

        private void ConfigureSelectedSource(SourceItemModel selected)
        {
            ConfiguringSource = selected.Number;
        }

        private async Task StoreSourceConfig()
        {
            IsBusy = true;
            ShowStoreNotification(await SourceConfigurationModel.StoreSourceConfig(), "Sources");
        }
        private void ShowStoreNotification(bool set, string item)
        {
            StoreResult _storeResult = new StoreResult();
            _storeResult.IsSet = set;
            _storeResult.StoreItem = item;

            // MessagingCenter delivers this only to subscribers registered for
            // SourceConfigurationViewModel senders and the "StoreResponse" message.
            MessagingCenter.Send(this, "StoreResponse", _storeResult);
        }

        private async void ConfigOverview()
        {
            // The overview is fetched only when it is about to be shown; hiding it just flips the
            // flag.
            if (!ShowOverview) await SourceConfigurationModel.GetSourceOverview();
            ShowOverview = !ShowOverview;
        }

        private async void Exit()
        {
            var status = await Application.Current.MainPage.DisplayActionSheet("Store Settings", "Cancel", null, "Store Settings and Exit", "Discard Changes and Exit");
            // Storing is awaited before the modal is popped. Cancel, or any answer not listed,
            // keeps the page open.
            switch (status)
            {
                case "Store Settings and Exit":
                    await StoreSourceConfig();
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    break;
                case "Discard Changes and Exit":
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                    break;
                case "Cancel":
                    break;
                default:
                    break;
            }
        }
    }
}
