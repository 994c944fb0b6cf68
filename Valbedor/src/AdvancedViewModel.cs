/*
 * Backs the advanced settings screen with the shared configuration singleton and three commands
 * that the view binds to. FetchSettings reads the product address and auto-update settings once,
 * guarded by the GlobalResources flags. It takes turns with other readers through the shared
 * CommandV2.IsGetting flag. The commands open the update page, run a confirmed factory reset
 * followed by a disconnect, or store one configuration item by key and report the result in a
 * toast.
 */
using System;
using System.Windows.Input;
using Valbedor.BLE;
using Xamarin.Forms;

namespace Valbedor
{
    public class AdvancedViewModel : BaseViewModel
    {
        ConfigurationModel configurationModel;
        public ConfigurationModel ConfigurationModel { get => configurationModel; set => SetProperty(ref configurationModel, value); }

        public ICommand CheckUpdateCommand { get; set; }
		public ICommand FactoryResetCommand { get; set; }
        public ICommand SetConfigCommand { get; set; }

        public AdvancedViewModel()
        {
            ConfigurationModel = ConfigurationModel.Instance;
            CheckUpdateCommand = new Command(CheckForUpdate);
            FactoryResetCommand = new Command(FactoryReset);
            SetConfigCommand = new Command<string>(SetConfigItem);
        }

        public async void FetchSettings()
        {
            if (GlobalResources.Current.IsFetched_Advanced)
            {
                return;
            }

            if (GlobalResources.Current.IsUpdating)
            {
                return;
            }


            // Polls once a second until no other read is running. Because this is a do-while, it
            // always waits at least one second, even when the flag is already clear.
            do
            {
                await System.Threading.Tasks.Task.Delay(1000);
            }
            while (CommandV2.IsGetting);

            // Claimed before the two reads and released after them, so SetConfigItem and other
            // fetchers hold off in the meantime.
            CommandV2.IsGetting = true;

            await ConfigurationModel.Config_GetSystemProductAddress();
            await ConfigurationModel.Config_GetAutoUpdate();

            CommandV2.IsGetting = false;

            GlobalResources.Current.IsFetched_Advanced = true;
        }

        void CheckForUpdate()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PushModalAsync(new Update());
            });
        }

        async void FactoryReset()
        {
            var result = await Application.Current.MainPage.DisplayAlert("Factory Restore", "Select Continue to restore your device to it's default configuration.", "Continue", "Cancel");

            if (result)
            {
                // Marked before the reset and disconnect are sent.
                DeviceStatusModel.Instance.IsBooting = true;
                await ConfigurationModel.FactoryReset();
                await Base.BleDisconnectDevice();
            }

        }

        async void SetConfigItem(string key)
        {
            // Does nothing while a read holds CommandV2.IsGetting, so a store never overlaps a
            // fetch.
            if (CommandV2.IsGetting) { return ;}
            GlobalResources.Current.ShowIsSaving(true);
            var result = await ConfigurationModel.Store_ConfigItem(key);
            GlobalResources.Current.ShowIsSaving(false);
            GlobalResources.Current.ShowToastNotification(result.Successful, "Store", result.Item);
        }

    }
}
