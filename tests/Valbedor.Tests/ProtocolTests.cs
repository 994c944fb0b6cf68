/*
 * Drives each BLE model the way the app does, against a simulated product that Connect returns,
 * and checks both the values the models parse and the lines the product receives. Each test
 * reaches the models through their shared Instance singletons, so a test resets any field it later
 * waits on before acting. Sets go out as '#' commands and reads as '?' or '&' queries. Replies and
 * '!' notifications come back and update the models asynchronously, which is why results are
 * awaited through Until rather than read at once. The last tests cover error replies, a dropped
 * link, unanswered requests and configuration failures.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE;
using Valbedor.BLE;
using Xunit;
using static Valbedor.Tests.Phone;

namespace Valbedor.Tests
{
    /// <summary>
    /// The BLE models as the app calls them, over the simulated product, on the host's platform.
    /// </summary>
    public class ProtocolTests
    {
        [Fact]
        public async Task DeviceInformationReadsSerialProductAndVersions()
        {
            await Connect();
            // The query fills the shared InformationModel instance rather than returning values,
            // so the assertions read them back from Instance.
            await InformationModel.Instance.Query_DeviceInformation();
            var info = InformationModel.Instance;
            Assert.Equal(("VB1000457", "Valbedor", "1.4.2"), (info.Serial, info.Product, info.Version));
            Assert.Equal(("2.1", "3.0.5"), (info.Version_BT, info.Version_Net));
        }

        [Fact]
        public async Task NetworkQueriesReadBothInterfacesAndTheSsid()
        {
            var product = await Connect();
            product.Ssid = "HomeNet";
            var network = NetworkModel.Instance;
            // The three queries are awaited one after another, so all three replies are in the
            // model before anything is checked.
            await network.Query_LAN();
            await network.Query_WAN();
            await network.Query_SSID();
            Assert.True(network.LAN_dhcp);
            Assert.Equal(("192.168.1.23", "255.255.255.0", "00:1B:2C:00:04:57"), (network.LAN_ipaddr, network.LAN_netmask, network.LAN_mac));
            Assert.Equal("0.0.0.0", network.WAN_ipaddr);
            Assert.Equal("HomeNet", network.WAN_ssid);
        }

        [Fact]
        public async Task StaticLanAddressIsStoredAndReadBack()
        {
            var product = await Connect();
            var network = NetworkModel.Instance;
            await network.Query_LAN();
            // Only these two fields change, and Set_LAN builds its line from the whole model. The
            // other fields in the expected #LIP line come from the Query_LAN values read just
            // before, which is why that query runs first.
            network.LAN_dhcp = false;
            network.LAN_ipaddr = "192.168.1.50";
            Assert.True(await network.Set_LAN());
            Assert.Contains("#LIP 1 \"192.168.1.50\" \"255.255.255.0\" \"192.168.1.1\" \"192.168.1.1\" \"0.0.0.0\"", product.Received);
            // Clearing the address first means the following query, not the value left from the
            // set, has to restore it.
            network.LAN_ipaddr = null;
            await network.Query_LAN();
            Assert.False(network.LAN_dhcp);
            Assert.Equal("192.168.1.50", network.LAN_ipaddr);
        }

        [Fact]
        public async Task WiFiScanListsNetworksAndJoiningOneReportsConnected()
        {
            // The ?APL block is longer than the MTU, so its lines reach the app split over packets.
            await Connect();
            var network = NetworkModel.Instance;
            var list = await network.ScanWifi();
            // The list holds the three scanned networks plus a final entry that stands for
            // choosing some other network.
            Assert.Equal(new[] { "HomeNet", "Cafe", "Upstairs", "" }, list.Select(a => a.Ssid));
            // Only the first three carry a Quality, so the trailing IsOther entry is left out of
            // this check.
            Assert.Equal(new[] { 100, 50, 25 }, list.Take(3).Select(a => a.Quality));
            Assert.True(list.Last().IsOther);

            // WANState belongs to a shared singleton, so it is cleared here and a stale value
            // cannot satisfy the waits below.
            network.WANState = null;
            var home = list[0];
            home.Passphrase = "wrong";
            // The call returns true once the request is accepted, even with a wrong passphrase.
            // The outcome arrives later as a WANState change.
            Assert.True(await network.ConnectToAccessPoint(home));
            await Until(() => network.WANState == "failed");
            home.Passphrase = "correct horse";
            Assert.True(await network.ConnectToAccessPoint(home));
            await Until(() => network.WANState == "connected");
            await network.Query_SSID();
            Assert.Equal("HomeNet", network.WAN_ssid);
        }

        [Fact]
        public async Task SourceConfigurationIsReadAndStoredBack()
        {
            var product = await Connect();
            var sources = SourceConfigurationModel.Instance;
            await sources.Config_GetSourceConfig();
            // Slot 11 is the Bluetooth input with input 1 and address 0.
            Assert.Equal(("11", 1, "Bluetooth", 0), (sources.SRC_11, sources.SRC_11_Input, sources.SRC_11_Legend, sources.SRC_11_Addr));
            sources.SRC_3_Legend = "Projector";
            sources.SRC_3_Addr = 2;
            Assert.True(await sources.StoreSourceConfig());
            // One #CSS line goes out per slot, 12 in all, including the slots that did not change.
            Assert.Equal(12, product.Received.Count(l => l.StartsWith("#CSS")));
            // Slot 3 as the product stored it carries the new legend "Projector" and the address 2
            // written as "3A".
            Assert.Equal(new[] { "OT", "Projector", "NC", "3A" }, product.Sources[3]);

            // The first slot goes unanswered, the other eleven are stored: the store failed.
            product.Answering = false;
            var store = sources.StoreSourceConfig();
            // 13 = the 12 lines from the first store plus the first slot of this one, the one left
            // unanswered.
            await Until(() => product.Received.Count(l => l.StartsWith("#CSS")) == 13);
            product.Answering = true;
            // The store keeps sending the remaining slots after the first goes unanswered, yet
            // still reports failure. 24 = 12 + 12.
            Assert.False(await store);
            Assert.Equal(24, product.Received.Count(l => l.StartsWith("#CSS")));
        }

        [Fact]
        public async Task ControlCommandsChangeTheProductAndItsNotificationsComeBack()
        {
            await Connect();
            var control = ControlModel.Instance;
            await control.Query_ProductStatus();
            // The product starts out of standby on source 0 ("CD"), not muted, at volume "30".
            Assert.Equal((false, 0, "CD", false, "30"), (control.Standby, control.Source, control.Legend, control.Mute, control.Volume));

            Assert.True(await control.SendMSRCommand("VP"));
            await Until(() => control.Volume == "31");
            // VolumeProgress is the volume over 100: "31" gives 0.31, compared to three decimal
            // places.
            Assert.Equal(0.31, control.VolumeProgress, 3);
            Assert.True(await control.SelectSourceCommand("2"));
            await Until(() => control.Source == 2);
            Assert.Equal("Net", control.Legend);
            Assert.True(await control.SendMSRCommand("SB"));
            await Until(() => control.Standby);
            // In standby the volume reads "." rather than a number.
            Assert.Equal(".", control.Volume);
            // Choosing the BT input brings the product out of standby and onto source 11, the slot
            // the source configuration lists as Bluetooth.
            Assert.True(await control.SelectAudioInputCommand("BT"));
            await Until(() => control.Source == 11);
            Assert.False(control.Standby);
        }

        [Fact]
        public async Task PairedDevicesAreListedConnectedAndForgotten()
        {
            var product = await Connect();
            var bluetooth = BluetoothDevicesModel.Instance;
            var paired = await bluetooth.GetPairedDevices();
            Assert.Equal(new[] { ("F0:99:B6:12:34:56", "Phone", true), ("8C:85:90:AB:CD:EF", "Tablet", false) },
                paired.Select(p => (p.Address, p.FriendlyName, p.IsConnected)));

            BluetoothPairedModel connected = null;
            // DeviceConnectedEvent is static, so the handler is removed in the finally block. Left
            // attached, it would outlive this test and go on firing in later ones.
            EventHandler<BluetoothPairedModel> onConnected = (s, m) => connected = m;
            BluetoothDevicesModel.DeviceConnectedEvent += onConnected;
            try
            {
                Assert.True(await bluetooth.ConnectPariedDevice("8C:85:90:AB:CD:EF"));
                await Until(() => connected != null);
                Assert.Equal(("8C:85:90:AB:CD:EF", true), (connected.Address, connected.IsConnected));
                connected = null;
                // An address that is not among the paired devices is still accepted, and the event
                // reports no address for it.
                Assert.True(await bluetooth.ConnectPariedDevice("00:00:00:00:00:00"));
                await Until(() => connected != null);
                Assert.Equal("", connected.Address);
            }
            finally
            {
                BluetoothDevicesModel.DeviceConnectedEvent -= onConnected;
            }

            // Forgetting one of the two paired devices leaves one, and forgetting all leaves none.
            Assert.True(await bluetooth.ForgetPairedDevice("F0:99:B6:12:34:56"));
            Assert.Single(await bluetooth.GetPairedDevices());
            Assert.True(await bluetooth.ForgetAllPairedDevices());
            Assert.Empty(await bluetooth.GetPairedDevices());
        }

        [Fact]
        public async Task FirmwareUpdateReportsStartProgressEndAndRestarts()
        {
            var product = await Connect();
            // With a newer main version on offer, the check reports it, while the network part
            // reports "latest".
            product.MainUpdate = "1.5.0";
            var update = UpdateModel.Instance;
            var check = await update.CheckFirmwareUpdate();
            Assert.Equal(("1.5.0", "latest"), (check.Main, check.Net));

            // IsRebooting lives on a shared singleton and is reset so that a value left by an
            // earlier test cannot end the final wait early.
            DeviceStatusModel.Instance.IsRebooting = false;
            Assert.True(await update.StartUpdate());
            await Until(() => update.UpdateStart?.UpdateVersion == "1.5.0");
            await Until(() => update.UpdateEnd?.UpdateComplete == "ok");
            Assert.Equal("100", update.UpdateProgress);
            // After finishing, the product restarts and the link drops; its main version is then
            // the new one.
            await Until(() => DeviceStatusModel.Instance.IsRebooting && Base.ConnectState == BleConnectState.Disconnected);
            Assert.Equal("1.5.0", product.MainVersion);
        }

        [Fact]
        public async Task ErrorReplyOrLostLinkFailsCommandsAndQueries()
        {
            await Connect();
            // An unknown command or query gets an error reply, which fails the command with false
            // and the query with null.
            Assert.False(await CommandV2.SendCommand("#XYZ"));
            // With no update on offer in this test, StartUpdate also reports failure.
            Assert.False(await UpdateModel.Instance.StartUpdate());
            Assert.Null(await CommandV2.GetQuery("?XYZ"));

            // Once the link is gone a send fails, though the one before it went through.
            Assert.True(await Base.BleSendCommand("#PNG"));
            await Base.BleDisconnectDevice();
            Assert.False(await Base.BleSendCommand("#PNG"));
        }

        [Fact]
        public async Task UnansweredRequestsTimeOutAndStopWaiting()
        {
            var product = await Connect();
            product.Answering = false;
            // All five requests are started before any is awaited, so their timeouts run at the
            // same time rather than one after another.
            var ping = CommandV2.SendPNG();
            var command = CommandV2.SendCommand("#MSR VP");
            var query = CommandV2.GetQuery("&PID");
            var config = CommandV2.GetConfig("?CGV ", "mhr");
            var data = CommandV2.GetData("?APL");
            // Each kind of request fails in its own way: a boolean turns false, a string turns
            // null, and a list comes back empty.
            Assert.False(await ping);
            Assert.False(await command);
            Assert.Null(await query);
            Assert.Null(await config);
            Assert.Empty(await data);

            // No wait goes on in the background: the process is all but idle.
            await Task.Delay(500);
            var process = System.Diagnostics.Process.GetCurrentProcess();
            var busy = process.TotalProcessorTime;
            await Task.Delay(1000);
            process.Refresh();
            Assert.True(process.TotalProcessorTime - busy < TimeSpan.FromMilliseconds(500));
        }

        [Fact]
        public async Task NotificationsReachTheirModels()
        {
            var product = await Connect();
            // The wait is on the last notification's effect, mute from "!VMU 1 44", before the
            // earlier ones are checked.
            product.Notify("!LAN connected", "!BOT", "!WPS start", "*A", "!VMU 1 44");
            await Until(() => ControlModel.Instance.Mute);
            Assert.Equal("connected", NetworkModel.Instance.LANState);
            Assert.Equal("start", NetworkModel.Instance.WPSState);
            Assert.True(DeviceStatusModel.Instance.IsBooting);
            // "!VMU 1 44" sets mute and a volume of 44, which gives 0.44.
            Assert.Equal(0.44, ControlModel.Instance.VolumeProgress, 3);
            // "!RDY" clears the booting flag set by "!BOT", and "!WPS end" replaces the "start"
            // state.
            product.Notify("!RDY", "!WPS end");
            await Until(() => !DeviceStatusModel.Instance.IsBooting && NetworkModel.Instance.WPSState == "end");
        }

        [Fact]
        public async Task ConfigurationIsReadFromAndStoredOnTheProduct()
        {
            var product = await Connect();
            product.Config["devicename"] = "Living Room";
            product.Config["volstart"] = "40";
            product.Config["volmax"] = "80";
            product.Config["btvolctrl"] = "on";
            product.Config["productaddr"] = "3A";
            var config = ConfigurationModel.Instance;
            await config.Config_GetConfig();
            await config.Config_GetSystemProductAddress();
            Assert.Equal(("Living Room", "Living Room"), (config.DeviceName, config.DeviceNameTitle));
            // VolStart and VolMax are indexes into value lists and not the volumes themselves.
            // "on" for btvolctrl reads as true.
            Assert.Equal((13, 52, true, true), (config.VolStart, config.VolMax, config.BTVolCtrl, config.WiFi));
            // The indexes map back to the product's strings: StartVolumeValues[13] is "40",
            // MaxVolumeValues[52] is "80" and Address[ProductAddr] is "3A".
            Assert.Equal(("40", "80", "3A"), (config.StartVolumeValues[config.VolStart], config.MaxVolumeValues[config.VolMax], config.Address[config.ProductAddr]));

            config.DeviceName = "Den";
            config.BTVolStart = 0;
            config.AutoUpdate = false;
            config.SystemAddr = 7;
            foreach (var key in new[] { "devicename", "btvolstart", "autoupdate", "systemaddr" })
            {
                // Each key is stored on its own. Passing the key as the assertion message names
                // whichever key fails.
                var stored = await config.Store_ConfigItem(key);
                Assert.True(stored.Successful, key);
            }
            // Model values are turned into the product's strings on store: BTVolStart 0 becomes
            // "27", false becomes "off" and SystemAddr 7 becomes "8A".
            Assert.Equal(("Den", "27", "off", "8A"), (product.Config["devicename"], product.Config["btvolstart"], product.Config["autoupdate"], product.Config["systemaddr"]));
            Assert.Equal("Den", config.DeviceNameTitle);
            // Item carries a display label for the stored key, not the key itself.
            Assert.Equal("Bluetooth Start Volume", (await config.Store_ConfigItem("btvolstart")).Item);
        }

        [Fact]
        public async Task WizardFlagIsSetByCompletingSetupAndClearedByFactoryReset()
        {
            var product = await Connect();
            // Config_GetWizard is static and returns the flag rather than storing it in the model.
            Assert.False(await ConfigurationModel.Config_GetWizard());
            await ConfigurationModel.Instance.Config_WizardComplete();
            Assert.True(await ConfigurationModel.Config_GetWizard());
            product.Config["devicename"] = "Den";
            // A factory reset clears the setup flag and puts the device name back to "Valbedor".
            await ConfigurationModel.Instance.FactoryReset();
            Assert.False(await ConfigurationModel.Config_GetWizard());
            Assert.Equal("Valbedor", product.Config["devicename"]);
        }

        [Fact]
        public async Task ConfigurationErrorsLeaveValuesAndReportFailure()
        {
            var product = await Connect();
            var config = ConfigurationModel.Instance;
            // The first read succeeds and loads the product's value. The key is then removed so
            // the next read gets an error reply.
            await config.Config_GetMHR();
            product.Config.Remove("mhr");
            config.MHR = true;
            await config.Config_GetMHR();
            // A failed read leaves the model's value as it was, here the true set just before.
            Assert.True(config.MHR);
            Assert.False((await config.Store_ConfigItem("mhr")).Successful);
        }
    }
}
