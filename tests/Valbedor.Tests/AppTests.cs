/*
 * Drives the app from its home page through scanning, connecting, disconnecting and failure cases,
 * with Product, Radio and Base set to steer each case. Each test starts from Home or
 * ConnectFromDiscovery, acts on a view model or control inside Ui, then waits with Until for the
 * page, scan state or alert it expects. PhoneServices.Alerts only grows, so tests count it first
 * and wait for the count to rise. Most waits check Top for the page type the step should end on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Valbedor.BLE;
using Valbedor.Host;
using Xamarin.Forms;
using Xunit;
using static Valbedor.Tests.Phone;

namespace Valbedor.Tests
{
    /// <summary>
    /// The app's start and connection jobs, through App as the host starts it, against the
    /// simulated product.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// The first scan lists the product. Stopping the scan and searching again must not add a
        /// second row, and the half-second pause after the count reaches one gives a duplicate time
        /// to appear.
        /// </summary>
        [Fact]
        public async Task DiscoveryScansAndListsTheProductOnce()
        {
            var discovery = await Home();
            var vm = (DiscoveryViewModel)discovery.BindingContext;
            await Until(() => vm.DeviceList.Count == 1);
            Assert.Equal("Valbedor", vm.DeviceList[0].Name);
            Assert.True(vm.DevicesFound);

            // A scan ends (here: cut short) with the product listed, and a rescan lists it once.
            Base.BleStopScan();
            await Until(() => !vm.IsScanning);
            Assert.False(vm.NoDevicesFound);
            await Ui(() => vm.SearchDevice.Execute(null));
            await Until(() => vm.IsScanning);
            Assert.Equal(BleScanningState.Scanning, Base.ScanningState);
            await Until(() => vm.DeviceList.Count == 1);
            await Task.Delay(500);
            Assert.Single(vm.DeviceList);

            // With the product out of range, a new search must end with an empty list,
            // NoDevicesFound set and the scanner idle. BleStopScan ends each scan early, so the
            // test need not wait out a full scan.
            Product.InRange = false;
            Base.BleStopScan();
            await Until(() => !vm.IsScanning);
            await Ui(() => vm.SearchDevice.Execute(null));
            await Until(() => vm.IsScanning);
            Base.BleStopScan();
            await Until(() => vm.NoDevicesFound);
            Assert.Empty(vm.DeviceList);
            Assert.Equal(BleScanningState.NotScanning, Base.ScanningState);
        }

        /// <summary>
        /// wizardDone decides where a connect lands. With false, the app asks ?PID and opens
        /// Wizard. With true, it opens the root page with Control as its detail.
        /// </summary>
        [Fact]
        public async Task ConnectingOpensTheWizardUntilSetupIsDone()
        {
            var wizard = await ConnectFromDiscovery<Wizard>(wizardDone: false);
            Assert.Contains("?PID", Product.Received);
            Assert.NotNull(wizard.BindingContext as WizardViewModel);
            await ConnectFromDiscovery<RootMasterDetailPage>(wizardDone: true);
            Assert.IsType<Control>(DetailPage((RootMasterDetailPage)Top));
            Assert.Equal(BleConnectState.Connected, Base.ConnectState);
        }

        [Fact]
        public async Task DisconnectInTheMenuEndsTheLinkAndDiscoveryListsTheProductAgain()
        {
            var root = await ConnectFromDiscovery<RootMasterDetailPage>(wizardDone: true);
            // The flyout's DISCONNECT button is clicked through IButtonController, so its Clicked
            // handler runs as a tap would.
            await Ui(() => ((IButtonController)Find<Button>(root.Flyout, b => b.Text == "DISCONNECT")).SendClicked());
            await Until(() => Top is Discovery && Base.ConnectState == BleConnectState.Disconnected);
            var vm = (DiscoveryViewModel)Top.BindingContext;
            // The longer wait allows for the list to be refilled only after the link is down and a
            // new scan finds the product.
            await Until(() => vm.DeviceList.Count == 1, 15);
        }

        [Fact]
        public async Task ProductRefusingTheConnectionGivesConnectionFailed()
        {
            var discovery = await Home();
            var vm = (DiscoveryViewModel)discovery.BindingContext;
            await Until(() => vm.DeviceList.Count == 1);
            // Connectable is turned off only once the product is listed, so the scan succeeds and
            // only the connect is refused.
            Product.Connectable = false;
            // The count is taken before the connect, so the wait below ends only on a new alert,
            // not on one left from an earlier step.
            int alerts = PhoneServices.Alerts.Count;
            await Ui(() => vm.ConnectSelectedCommand.Execute(vm.DeviceList[0]));
            await Until(() => PhoneServices.Alerts.Count > alerts, 10);
            Assert.StartsWith("Alert: Connection Failed", PhoneServices.Alerts.Last());
            Assert.IsType<Discovery>(Top);
        }

        [Fact]
        public async Task BluetoothOffShowsEnableBluetoothUntilItIsOnAgain()
        {
            var vm = (DiscoveryViewModel)(await Home()).BindingContext;
            // Turning the radio off must replace Discovery with EnableBLE. Turning it back on must
            // return to the same Discovery view model.
            Radio.SetState(BluetoothState.Off);
            await Until(() => Top is EnableBLE);
            // A search while the radio is off finds nothing; once it is on, Discovery lists the product.
            await Ui(() => vm.SearchDevice.Execute(null));
            await Until(() => !vm.IsScanning && vm.NoDevicesFound);
            Radio.SetState(BluetoothState.On);
            await Until(() => Top is Discovery);
            await Until(() => vm.DeviceList.Count == 1);
        }

        [Fact]
        public async Task SilentProductFailsThePingAndTheAppReturnsToDiscovery()
        {
            await ConnectFromDiscovery<RootMasterDetailPage>(wizardDone: true);
            await Until(() => GlobalResources.Current.IsFetched_Control, 15);
            int alerts = PhoneServices.Alerts.Count;
            // Answering off silences the product after the link is up. The long wait gives the
            // app's ping time to fail. After that, the session's state must be cleared: the
            // Control fetch flag is reset and the comms log is empty.
            Product.Answering = false;
            await Until(() => PhoneServices.Alerts.Count > alerts, 75);
            Assert.StartsWith("Alert: Lost Connection", PhoneServices.Alerts.Last());
            await Until(() => Top is Discovery);
            Assert.Equal(BleConnectState.Disconnected, Base.ConnectState);
            Assert.False(GlobalResources.Current.IsFetched_Control);
            Assert.Empty(GlobalResources.Current.CommsLog);
        }

        [Fact]
        public async Task SettingsShowsTheAppVersionAndBuild()
        {
            var discovery = await Home();
            // Settings is reached from Discovery's command, with no connection needed.
            await Ui(() => ((DiscoveryViewModel)discovery.BindingContext).ShowSettingsCommand.Execute(null));
            await Until(() => Top is Settings && Top.BindingContext is SettingsViewModel);
            Assert.Equal("1.0.0 Build: 0", ((SettingsViewModel)Top.BindingContext).VersionBuild);
        }
    }
}
