/*
 * Covers the main page after connecting: Control's volume, sources and menus, firmware checks and
 * installs, Advanced settings, the development log and Ethernet notices. OpenControl connects with
 * setup done and waits for Control's fetch. OpenAdvanced builds on OpenControl through the flyout,
 * and OpenUpdate opens the Update page from whichever command it is given. Tests set Product's
 * versions, results and notifications, often through Product.Notify, and read back both the view
 * models and Product.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CarouselView.FormsPlugin.Abstractions;
using Valbedor.BLE;
using Valbedor.Host;
using Xamarin.Forms;
using Xunit;
using static Valbedor.Tests.Phone;

namespace Valbedor.Tests
{
    /// <summary>
    /// The main page's jobs after connecting: Control, firmware update, Advanced and Development.
    /// </summary>
    public class ControlTests
    {
        private static async Task<(RootMasterDetailPage root, ControlViewModel vm)> OpenControl(Action setUp = null)
        {
            // setUp is passed on so a test can set Product's firmware or LAN values before
            // Control's fetch. The wait also requires that Connecting is no longer on top.
            var root = await ConnectFromDiscovery<RootMasterDetailPage>(wizardDone: true, setUp);
            await Until(() => GlobalResources.Current.IsFetched_Control && !(Top is Connecting), 15);
            return (root, (ControlViewModel)DetailPage(root).BindingContext);
        }

        private static async Task<AdvancedViewModel> OpenAdvanced()
        {
            var (root, _) = await OpenControl();
            await Ui(() => Find<Button>(root.Flyout, b => b.Text == "ADVANCED").Command.Execute(null));
            // The Advanced page counts as ready once its fetch flag is set. Quiet then lets its
            // remaining reads finish before the test acts.
            await Until(() => DetailPage(root) is Advanced && GlobalResources.Current.IsFetched_Advanced, 20);
            await Quiet();
            return (AdvancedViewModel)DetailPage(root).BindingContext;
        }

        /// <summary>
        /// Runs the command that opens the Update page and gives the page's view model.
        /// </summary>
        private static async Task<UpdateViewModel> OpenUpdate(ICommand open)
        {
            await Ui(() => open.Execute(null));
            await Until(() => Top is Update);
            return (UpdateViewModel)Top.BindingContext;
        }

        [Fact]
        public async Task FetchShowsTheStatusAndTheOnboardingOnlyOnce()
        {
            // Deleting Onboarding.txt makes the onboarding layer show. Dismissing it writes the
            // file again, so the second OpenControl in this test finds the file and keeps the
            // layer hidden.
            File.Delete(SaveAndLoad.CreatePathToFile("Onboarding.txt"));
            var (_, vm) = await OpenControl();
            // Volume 30, source CD, unmuted and out of standby are Product's starting values.
            Assert.Equal(("30", "CD", false, false), (vm.ControlModel.Volume, vm.ControlModel.Legend, vm.ControlModel.Mute, vm.ControlModel.Standby));
            Assert.Equal("Valbedor", vm.ConfigurationModel.DeviceName);
            Assert.True(vm.Onboarding_IsVisible);
            await Ui(() => vm.DismissOnboardingCommand.Execute(null));
            await Until(() => File.Exists(SaveAndLoad.CreatePathToFile("Onboarding.txt")));

            (_, vm) = await OpenControl();
            Assert.False(vm.Onboarding_IsVisible);
        }

        [Fact]
        public async Task VolumeMuteStandbyAndDisplayChangeTheProduct()
        {
            var (root, vm) = await OpenControl();
            // Press clicks the image button whose CommandParameter is the key, going through the
            // same control a tap would. VP raises the volume by one, from 30 to 31.
            Task Press(string key) => Ui(() => ((IButtonController)Find<ImageButton>(DetailPage(root), b => (string)b.CommandParameter == key)).SendClicked());
            await Press("VP");
            await Until(() => vm.ControlModel.Volume == "31");
            Assert.Equal(31, Product.Volume);

            await Press("MU");
            await Until(() => vm.ControlModel.Mute && vm.ControlModel.Volume == "Mute");
            // A volume change while muted shows the level for 3 s, then "Mute" again.
            await Press("VP");
            await Until(() => vm.ControlModel.Volume == "Mute 32");
            await Until(() => vm.ControlModel.Volume == "Mute");
            await Press("MU");
            await Until(() => !vm.ControlModel.Mute && vm.ControlModel.Volume == "32");

            // In standby the level shows as ".", and leaving standby brings back 32.
            await Ui(() => vm.SendMSRCommand.Execute("SB"));
            await Until(() => vm.ControlModel.Standby && vm.ControlModel.Volume == ".");
            await Ui(() => vm.SendMSRCommand.Execute("SB"));
            await Until(() => !vm.ControlModel.Standby && vm.ControlModel.Volume == "32");

            await Ui(() => vm.SendMSRCommand.Execute("DI"));
            await Until(() => Product.Received.Contains("#MSR DI"));
        }

        [Fact]
        public async Task PickingASourceMakesItCurrent()
        {
            var (_, vm) = await OpenControl();
            // SwipeUp opens the source list. Picking slot 3 makes it current on the product, shows
            // its legend TV and closes the list.
            await Ui(() => vm.SwipeUpCommand.Execute(null));
            Assert.True(vm.SourceList_IsVisible);
            await Ui(() => vm.SelectedSource = vm.ControlModel.SourceList[3]);
            await Until(() => vm.ControlModel.Source == 3 && !vm.SourceList_IsVisible);
            Assert.Equal("TV", vm.ControlModel.Legend);
            Assert.Equal(3, Product.Source);

            // A source picked while muted stays shown as muted.
            await Ui(() => vm.SendMSRCommand.Execute("MU"));
            await Until(() => vm.ControlModel.Volume == "Mute");
            await Ui(() => vm.SwipeUpCommand.Execute(null));
            await Ui(() => vm.SelectedSource = vm.ControlModel.SourceList[2]);
            await Until(() => vm.ControlModel.Source == 2);
            Assert.Equal("Mute", vm.ControlModel.Volume);
        }

        [Fact]
        public async Task StreamingAppsThatAreNotInstalledOpenTheirStorePages()
        {
            // Neither app is installed, so each command opens its store page's market: URI, and
            // the top menu closes.
            var (_, vm) = await OpenControl();
            await Ui(() => vm.ShowTopMenuCommand.Execute(null));
            await Ui(() => vm.OpenSpotifyCommand.Execute(null));
            Assert.Equal(new Uri("market://details?id=com.spotify.music"), PlatformServices.OpenedUris.Last());
            Assert.False(vm.TopMenu_IsVisible);
            await Ui(() => vm.OpenRoonCommand.Execute(null));
            Assert.Equal(new Uri("market://details?id=com.roon.mobile"), PlatformServices.OpenedUris.Last());
        }

        [Fact]
        public async Task TopMenuListsPairedDevicesAndTheConnectedOneSwitchesTheInputToBluetooth()
        {
            var (root, vm) = await OpenControl();
            // The ⋮ on the detail's bar.
            await Ui(() => ((IMenuItemController)DetailPage(root).ToolbarItems.Single()).Activate());
            Assert.True(vm.TopMenu_IsVisible);
            var list = (BluetoothViewModel)Find<BluetoothList>(DetailPage(root)).BindingContext;
            await Until(() => list.BluetoothPairedDevices.Count == 2);
            await Quiet();
            // The connected paired device is picked. Toggling it switches the input to BT, sent as
            // #SAI BT, and the source to slot 11.
            var phone = list.BluetoothPairedDevices.Single(d => d.IsConnected);
            await Ui(() => list.ConnectToPairedToggleCommand.Execute(phone));
            await Until(() => vm.ControlModel.Source == 11 && vm.ControlModel.Input == "BT");
            Assert.Contains("#SAI BT", Product.Received);
        }

        [Fact]
        public async Task NewerFirmwareShowsTheNoticeAndTooOldFirmwareRequiresTheUpdate()
        {
            // A newer main firmware shows the update notice without requiring an update. A main
            // version of 0.9.3 makes the update required.
            var (_, vm) = await OpenControl(() => Product.MainUpdate = "1.5.0");
            await Until(() => GlobalResources.Current.UpdateNotification_IsVisible);
            Assert.False(vm.UpdateRequired);

            (_, vm) = await OpenControl(() => Product.MainVersion = "0.9.3");
            Assert.True(vm.UpdateRequired);
            var update = await OpenUpdate(vm.CheckUpdateCommand);
            // The page checks for firmware 2.5 s after it opens; that check ends first.
            await Until(() => update.UpdateCheck_IsLatest, 10);
        }

        [Fact]
        public async Task UpdateCheckShowsLatestNewerOrError()
        {
            // Three checks in turn: with nothing newer, IsLatest is set. With a newer Net
            // firmware, UpdateCheck_IsAvaliable is set and the version text is shown. With a main
            // update of "error", IsError is set.
            var advanced = await OpenAdvanced();
            var update = await OpenUpdate(advanced.CheckUpdateCommand);
            await Until(() => update.UpdateCheck_IsLatest, 10);
            await Ui(() => update.ExitUpdateCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage);
            // Back on the page, its sections are not built again, so the link is not held.
            Assert.False(CommandV2.IsGetting);

            // Product is changed before each OpenUpdate, so the check the page runs on opening
            // sees the new value.
            Product.NetUpdate = "3.1.0";
            update = await OpenUpdate(advanced.CheckUpdateCommand);
            await Until(() => update.UpdateCheck_IsAvaliable && update.UpdateCheck_NetVersion == "Net: Version 3.1.0", 10);
            await Ui(() => update.ExitUpdateCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage);

            Product.MainUpdate = "error";
            update = await OpenUpdate(advanced.CheckUpdateCommand);
            await Until(() => update.UpdateCheck_IsError && !update.UpdateCheck_IsAvaliable, 10);
        }

        [Fact]
        public async Task UpdateShowsVersionAndProgressThenTheProductRestarts()
        {
            var (_, vm) = await OpenControl(() => Product.MainUpdate = "1.5.0");
            var update = await OpenUpdate(GlobalResources.Current.ShowUpdateCommand);
            await Until(() => update.UpdateCheck_IsAvaliable, 10);
            // Progress with a decimal point reads the same on a phone set to a comma-decimal language.
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.DefaultThreadCurrentCulture = comma;
            try
            {
                Product.Notify("!FUP main 42.6");
                await Until(() => update.UpdatePercent == "43%");
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
            // Starting the update shows the type and version, then runs until IsFUE with 100%.
            // Next comes IsBYE, with Navigation's current page on Discovery and the link down,
            // while Update stays on top.
            await Ui(() => update.StartUpdateCommand.Execute(null));
            await Until(() => update.UpdateTypeVersion == "Main Version: 1.5.0");
            await Until(() => update.IsFUE && update.UpdatePercent == "100%", 10);
            // The product restarts: the link ends and the app is back on Discovery, under the
            // Update page until it is closed.
            await Until(() => update.IsBYE && Navigation.CurrentPage is Discovery && Base.ConnectState == BleConnectState.Disconnected, 10);
            // The product now reports the installed main version.
            Assert.Equal("1.5.0", Product.MainVersion);
            await Ui(() => update.ExitUpdateCommand.Execute(null));
            await Until(() => Top is Discovery);
        }

        [Fact]
        public async Task StalledUpdateShowsItsTimeout()
        {
            // With UpdateResult set to "timeout", the update stalls. The page shows its timeout
            // and offers to cancel, while the main version stays 1.4.2 and the link stays up.
            var (_, vm) = await OpenControl(() =>
            {
                Product.MainUpdate = "1.5.0";
                Product.UpdateResult = "timeout";
            });
            var update = await OpenUpdate(vm.CheckUpdateCommand);
            await Until(() => update.UpdateCheck_IsAvaliable, 10);
            await Ui(() => update.StartUpdateCommand.Execute(null));
            await Until(() => update.UpdateTimeOut && update.CanCancel, 10);
            Assert.Equal("1.4.2", Product.MainVersion);
            Assert.Equal(BleConnectState.Connected, Base.ConnectState);
        }

        [Fact]
        public async Task CommsAddressesAndAutoUpdateAreStoredAndReadBack()
        {
            var advanced = await OpenAdvanced();
            // page is null unless Top is the root page, and its detail is where the panels are
            // searched.
            var page = Top is RootMasterDetailPage root ? DetailPage(root) : null;
            var pickers = FindAll<Picker>(Find<CommsPanel>(page));
            // Index 2 is expected to store systemaddr 3A and index 5 productaddr 6A.
            // Config_GetSystemProductAddress reads them back as 2 and 5, so the round trip keeps
            // the selection.
            await Ui(() => pickers[0].SelectedIndex = 2);
            await Until(() => Product.Config["systemaddr"] == "3A");
            await Ui(() => pickers[1].SelectedIndex = 5);
            await Until(() => Product.Config["productaddr"] == "6A");
            await Ui(() => Find<Switch>(Find<FirmwarePanel>(page)).IsToggled = false);
            await Until(() => Product.Config["autoupdate"] == "off");

            await advanced.ConfigurationModel.Config_GetSystemProductAddress();
            Assert.Equal((2, 5), (advanced.ConfigurationModel.SystemAddr, advanced.ConfigurationModel.ProductAddr));
        }

        [Fact]
        public async Task FactoryRestoreResetsTheProductAndControlIsUsableAfterTheSetup()
        {
            var advanced = await OpenAdvanced();
            // devicename is changed on Product beforehand, so the restore can be seen to set it
            // back to Valbedor, with wizard off.
            Product.Config["devicename"] = "Kitchen";
            await Ui(() => advanced.FactoryResetCommand.Execute(null));
            await Until(() => Top is Discovery && Base.ConnectState == BleConnectState.Disconnected);
            Assert.Contains("Alert: Factory Restore: Select Continue to restore your device to it's default configuration. -> Continue", PhoneServices.Alerts);
            Assert.Equal(("Valbedor", "off"), (Product.Config["devicename"], Product.Config["wizard"]));

            // The restarted product is set up again: once it is ready, Control is not covered by the
            // booting layer.
            var discovery = (DiscoveryViewModel)Top.BindingContext;
            // After the restore, connecting opens Wizard again. WizardTests.ShowStep moves the
            // carousel to the completion step before setup is confirmed.
            await Until(() => discovery.DeviceList.Count == 1, 15);
            await Ui(() => discovery.ConnectSelectedCommand.Execute(discovery.DeviceList[0]));
            await Until(() => Top is Wizard, 15);
            await Quiet();
            var wizard = (WizardViewModel)Top.BindingContext;
            await WizardTests.ShowStep<WizardComplete>(wizard, Top.FindByName<CarouselViewControl>("carouselWizard"));
            await Ui(() => wizard.Wizard_SetupCompleteCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage, 10);
            await Until(() => GlobalResources.Current.IsFetched_Control, 15);
            // The Rebooting Device layer covers Control while the product starts up, and it must
            // hide within the wait once the product is ready.
            var booting = Find<DimLayer>(DetailPage((RootMasterDetailPage)Top), d => d.Title == "Rebooting Device");
            await Until(() => !booting.IsVisible, 20);
        }

        [Fact]
        public async Task DevelopmentLogsRawCommandsAndTheirRepliesUntilCleared()
        {
            var (root, _) = await OpenControl();
            var title = Find<Label>(root.Flyout, l => l.Text == "MENU");
            var tap = (TapGestureRecognizer)title.GestureRecognizers[0];
            // All eight taps on the flyout's MENU title run in one Ui call, and together they open
            // Development.
            await Ui(() =>
            {
                for (int i = 0; i < 8; i++)
                    tap.Command.Execute(null);
            });
            await Until(() => Top is Development);

            var global = GlobalResources.Current;
            // DevCommand sends a raw line. The log records it as "Sent: " with ?PID, and the reply
            // starting *PID as "Received: ", each stamped with the current time.
            await Ui(() => global.DevCommand.Execute("?PID"));
            await Until(() => global.CommsLog.Any(c => c.SendReceive == "Received: " && c.Command.StartsWith("*PID")));
            var sent = global.CommsLog.First(c => c.Command == "?PID");
            Assert.Equal("Sent: ", sent.SendReceive);
            Assert.True(DateTime.Now - sent.DateTimeNow < TimeSpan.FromSeconds(10));

            await Ui(() => global.ClearLogCommand.Execute(null));
            Assert.Empty(global.CommsLog);
        }

        [Fact]
        public async Task EthernetNoticeShowsAndTheAddressIsReadAgain()
        {
            var (_, vm) = await OpenControl(() => Product.Lan.Ip = "0.0.0.0");
            Product.Lan.Ip = "192.168.1.40";
            Product.Notify("!LAN connected");
            await Until(() => GlobalResources.Current.ToastNotification_IsVisible && GlobalResources.Current.ToastNotification_Message == "Ethernet Connected", 10);
            await Until(() => NetworkModel.Instance.LAN_ipaddr == "192.168.1.40", 15);

            // Unplugged and plugged in again where no address is given: the app asks again a few
            // times, then stops.
            Product.Lan.Ip = "0.0.0.0";
            int sent = Product.Received.Count;
            Product.Notify("!LAN disconnected", "!LAN connected");
            // The long pause lets the repeated ?LAN requests after the disconnect and connect
            // notices run out before they are counted.
            await Task.Delay(17000);
            // Checks the ?LAN requests sent since the count against the two given numbers.
            await AskedThenStopped("?LAN", sent, 2, 14);
        }
    }
}
