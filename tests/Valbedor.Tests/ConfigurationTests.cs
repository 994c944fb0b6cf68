/*
 * Exercises the Configuration page and the pages it opens. Each test starts connected with setup
 * done, through OpenConfiguration, and checks results both on the view models and on Product's
 * stored values (Config, Sources, Paired, Wan, Lan, Received). The helpers wait for the page's
 * fetch flag and then Quiet before handing the page back, so a test's own commands do not overlap
 * the page's first reads. Toast waits for one exact notification.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valbedor.BLE;
using Valbedor.Host;
using Xamarin.Forms;
using Xunit;
using static Valbedor.Tests.Phone;

namespace Valbedor.Tests
{
    /// <summary>
    /// The Configuration page's jobs, from the main page's menu, against the simulated product.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// setUp is passed on to ConnectFromDiscovery, so a test can change Product before the page
        /// reads from it. The menu button's Command is run directly rather than clicked.
        /// </summary>
        private static async Task<(Configuration page, ConfigurationViewModel vm)> OpenConfiguration(System.Action setUp = null)
        {
            var root = await ConnectFromDiscovery<RootMasterDetailPage>(wizardDone: true, setUp);
            await Until(() => GlobalResources.Current.IsFetched_Control, 15);
            await Ui(() => Find<Button>(root.Flyout, b => b.Text == "CONFIGURATION").Command.Execute(null));
            await Until(() => DetailPage(root) is Configuration && GlobalResources.Current.IsFetched_Confuguration, 20);
            await Quiet();
            return ((Configuration)DetailPage(root), (ConfigurationViewModel)DetailPage(root).BindingContext);
        }

        /// <summary>
        /// Opens the source-slot page and waits until its view model is no longer busy, which is
        /// when the slots have been read.
        /// </summary>
        private static async Task<SourceConfigurationViewModel> OpenSources(ConfigurationViewModel vm)
        {
            await Ui(() => vm.StoreSourceConfigCommand.Execute(null));
            await Until(() => Top is SourceConfiguration && !((SourceConfigurationViewModel)Top.BindingContext).IsBusy);
            return (SourceConfigurationViewModel)Top.BindingContext;
        }

        private static async Task Toast(string title, string message)
        {
            // All three conditions must hold at once, so a toast with the right title but another
            // message does not end the wait.
            await Until(() => GlobalResources.Current.ToastNotification_IsVisible
                && GlobalResources.Current.ToastNotification_Title == title
                && GlobalResources.Current.ToastNotification_Message == message, 10);
        }

        [Fact]
        public async Task FetchFillsIdentificationFromTheProduct()
        {
            // Only the Wi-Fi name and WAN address are set here. The serial, versions, LAN address
            // and MAC checked below are Product's starting values. Seven accordion sections are
            // expected on the page.
            var (page, vm) = await OpenConfiguration(() =>
            {
                Product.Ssid = "HomeNet";
                Product.Wan.Ip = "192.168.1.24";
            });
            Assert.Equal(("VB1000457", "1.4.2", "3.0.5", "2.1"), (vm.InformationModel.Serial, vm.InformationModel.Version, vm.InformationModel.Version_Net, vm.InformationModel.Version_BT));
            Assert.Equal(("192.168.1.23", "00:1B:2C:00:04:57"), (vm.NetworkModel.LAN_ipaddr, vm.NetworkModel.LAN_mac));
            Assert.Equal(("192.168.1.24", "HomeNet"), (vm.NetworkModel.WAN_ipaddr, vm.NetworkModel.WAN_ssid));
            Assert.Equal("Valbedor", vm.ConfigurationModel.DeviceNameTitle);
            Assert.Equal(7, FindAll<AccordionSectionView>(page).Count);
        }

        [Fact]
        public async Task RenamingStoresTheNameAndShowsStoreSuccessful()
        {
            // The name entry gets its Text and then Completed, as typing and pressing return
            // would. The store shows both on Product and in the shared
            // ConfigurationModel.Instance.
            var (page, _) = await OpenConfiguration();
            var entry = Find<Entry>(Find<IdentificationPanel>(page));
            await Ui(() => { entry.Text = "Kitchen"; ((IEntryController)entry).SendCompleted(); });
            await Until(() => GlobalResources.Current.ToastNotification_IsVisible && GlobalResources.Current.ToastNotification_Title == "Store Successful.", 10);
            Assert.Equal("Kitchen", Product.Config["devicename"]);
            Assert.Equal("Kitchen", ConfigurationModel.Instance.DeviceNameTitle);
        }

        [Fact]
        public async Task PairedDevicesAreConnectedDisconnectedAndForgotten()
        {
            // Two devices are paired at the start, with Phone connected. Connecting Tablet must
            // leave Phone disconnected and set Product.Paired[1][2] to "1".
            var (_, vm) = await OpenConfiguration();
            await Ui(() => vm.BluetoothPairedDevicesCommand.Execute(null));
            await Until(() => Top is BluetoothPairedDevices);
            var bt = (BluetoothViewModel)Top.BindingContext;
            await Until(() => bt.BluetoothPairedDevices.Count == 2);
            // A local function, so each call looks Tablet up again in a list that may be rebuilt
            // after every command. It gives null once Tablet is forgotten.
            BluetoothPairedModel Tablet() => bt.BluetoothPairedDevices.SingleOrDefault(d => d.FriendlyName == "Tablet");

            await Ui(() => bt.ConnectToPairedCommand.Execute(Tablet()));
            await Until(() => Tablet().IsConnected && !Tablet().IsBusy && !bt.BluetoothPairedDevices.Single(d => d.FriendlyName == "Phone").IsConnected, 10);
            Assert.Equal("1", Product.Paired[1][2]);

            // Disconnect and Forget act on the device chosen through
            // ShowPairedDeviceOptionsCommand. That command runs first with Tablet, and the two
            // then get null.
            await Ui(() => bt.ShowPairedDeviceOptionsCommand.Execute(Tablet()));
            await Ui(() => bt.DisconnectPairedDeviceCommand.Execute(null));
            await Until(() => !Tablet().IsConnected && !Tablet().IsBusy, 10);

            await Ui(() => bt.ShowPairedDeviceOptionsCommand.Execute(Tablet()));
            await Ui(() => bt.ForgetPairedDeviceCommand.Execute(null));
            await Until(() => bt.BluetoothPairedDevices.Count == 1, 10);

            // Forget All must also empty the product's list. Exit then goes back to the root page.
            await Ui(() => bt.ForgetAllPairedCommand.Execute(null));
            await Until(() => bt.NothingPaired, 10);
            Assert.Empty(Product.Paired);
            await Ui(() => bt.ExitCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage);
        }

        [Fact]
        public async Task VolumeSettingsStoreWhatIsPicked()
        {
            var (page, _) = await OpenConfiguration();
            var panel = Find<VolumePanel>(page);
            // The pickers are taken in layout order. The first sets the start volume, where index
            // 13 is expected to store "40". The third sets the maximum, where index 52 stores
            // "80".
            var pickers = FindAll<Picker>(panel);
            var btControl = Find<Switch>(panel);

            await Ui(() => pickers[0].SelectedIndex = 13);
            await Until(() => Product.Config["volstart"] == "40");
            // Turning on Bluetooth volume control stores btvolctrl and raises a reboot alert that
            // is answered Later, so the link stays up. With the control on, the second picker is
            // disabled and the third stays enabled.
            await Ui(() => btControl.IsToggled = true);
            await Until(() => Product.Config["btvolctrl"] == "on");
            await Until(() => PhoneServices.Alerts.LastOrDefault() == "Alert: Reboot Required: Disconnect now to apply Bluetooth Volume Control. -> Later");
            Assert.False(pickers[1].IsEnabled);
            Assert.True(pickers[2].IsEnabled);
            await Ui(() => pickers[2].SelectedIndex = 52);
            await Until(() => Product.Config["volmax"] == "80");
            Assert.Equal(BleConnectState.Connected, Base.ConnectState);
        }

        [Fact]
        public async Task SourceSlotsAreStoredOrDiscardedOnExit()
        {
            var (_, vm) = await OpenConfiguration();
            // Opened while another read holds the link, the slots are read once it is done.
            CommandV2.IsGetting = true;
            await Ui(() => vm.StoreSourceConfigCommand.Execute(null));
            await Until(() => Top is SourceConfiguration);
            var sources = (SourceConfigurationViewModel)Top.BindingContext;
            // The half second gives the page a chance to read. It must still be busy, because
            // IsGetting holds the link. Clearing IsGetting lets the ?CGS read go through, after
            // which slot 0 is the one being configured.
            await Task.Delay(500);
            Assert.True(sources.IsBusy);
            CommandV2.IsGetting = false;
            await Until(() => !sources.IsBusy);
            Assert.Contains("?CGS", Product.Received);
            Assert.Equal("0", sources.ConfiguringSource);

            await Ui(() => sources.SelectedSource = sources.SourceConfigurationModel.SourceItem[3]);
            // The legend entry is the visible one inside a visible parent. The predicate picks the
            // entry for the selected slot among the page's hidden ones.
            var legend = Find<Entry>(Top, e => e.IsVisible && ((View)e.Parent).IsVisible);
            await Ui(() => legend.Text = "Projector");
            // AnswerActionSheet chooses the sheet button for the exit. Discarding leaves slot 3's
            // legend on the product as "TV".
            PhoneServices.AnswerActionSheet = sheet => "Discard Changes and Exit";
            await Ui(() => sources.ExitCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage);
            Assert.Equal("TV", Product.Sources[3][1]);
            // Back on the page, its sections are not built again, so the link is not held.
            Assert.False(CommandV2.IsGetting);

            await Until(() => !CommandV2.IsGetting);
            // The second round sets the legend through the model, not the entry, and "Store
            // Settings and Exit" writes it to the product.
            sources = await OpenSources(vm);
            await Ui(() => sources.SourceConfigurationModel.SRC_3_Legend = "Projector");
            PhoneServices.AnswerActionSheet = sheet => "Store Settings and Exit";
            await Ui(() => sources.ExitCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage, 10);
            Assert.Equal("Projector", Product.Sources[3][1]);
        }

        [Fact]
        public async Task OverviewListsEverySlotAsItIsWhenShown()
        {
            var (_, vm) = await OpenConfiguration();
            var sources = await OpenSources(vm);
            var overview = Find<Button>(Top, b => b.Text == "OVERVIEW");
            // Shown reads the labels inside the visible StackLayout that has an ItemsSource, one
            // label per slot.
            List<string> Shown() => FindAll<Label>(Find<StackLayout>(Top, l => BindableLayout.GetItemsSource(l) != null && l.IsVisible)).Select(l => l.Text).ToList();

            // Twelve slots are listed. The text after the colon is the slot's legend, as the later
            // edit to SRC_3_Legend shows.
            await Ui(() => ((IButtonController)overview).SendClicked());
            Assert.Equal(12, Shown().Count);
            Assert.Equal("TV: TV (OT, NC, 1A)", Shown()[3]);
            Assert.Equal("Game: Bluetooth (BT, 4C, 1A)", Shown()[11]);

            // A second click hides the overview. A legend edited while it is hidden appears once
            // it opens again, so the list reflects the slots at each showing.
            await Ui(() => ((IButtonController)overview).SendClicked());
            Assert.False(sources.ShowOverview);
            await Ui(() => sources.SourceConfigurationModel.SRC_3_Legend = "Projector");
            await Ui(() => ((IButtonController)overview).SendClicked());
            Assert.Equal("TV: Projector (OT, NC, 1A)", Shown()[3]);
        }

        [Fact]
        public async Task OutputSwitchStoresMhr()
        {
            var (page, _) = await OpenConfiguration();
            // The output panel's only switch stores mhr as on.
            await Ui(() => Find<Switch>(Find<OutputPanel>(page)).IsToggled = true);
            await Until(() => Product.Config["mhr"] == "on");
        }

        [Fact]
        public async Task WiFiIsEnabledJoinedAndForgotten()
        {
            var (page, vm) = await OpenConfiguration();
            var wifi = Find<Switch>(Find<WiFiPanel>(page));
            // The Wi-Fi switch is turned off and then on again, and each change is stored on the
            // product.
            await Ui(() => wifi.IsToggled = false);
            await Until(() => Product.Config["wifi"] == "off");
            await Ui(() => wifi.IsToggled = true);
            await Until(() => Product.Config["wifi"] == "on");

            await Ui(() => vm.ScanWiFiCommand.Execute(null));
            await Until(() => Top is WiFiAccessPoint);
            var list = (WiFiAccessPointViewModel)Top.BindingContext;
            await Until(() => list.AccessPointList.Count == 4);
            // A tap on a secured network asks for its password; cancelled, a tap on the same row
            // asks again.
            var rows = Find<ListView>(Top);
            // The row is selected through the ListView, not the view model. Each pass cancels
            // first, so the second pass checks that tapping the already selected row asks for the
            // password again.
            var home = list.AccessPointList.First(a => a.Ssid == "HomeNet");
            for (int tap = 0; tap < 2; tap++)
            {
                await Ui(() => list.CancelWiFiConnectCommand.Execute(null));
                await Ui(() => rows.SelectedItem = home);
                Assert.True(list.ShowAccessPointConnect);
            }
            // Cafe is chosen by setting SelectedAccessPoint directly, with no password asked. The
            // app returns to the root page and shows the Wi-Fi Connected toast.
            await Ui(() => list.SelectedAccessPoint = list.AccessPointList.First(a => a.Ssid == "Cafe"));
            await Until(() => Top is RootMasterDetailPage);
            await Toast("Network", "Wi-Fi Connected");
            // After the notice the app asks the product for the new address and network.
            await Until(() => vm.NetworkModel.WAN_ssid == "Cafe" && vm.NetworkModel.WAN_ipaddr == "192.168.1.24" && !GlobalResources.Current.IsBusy, 15);

            // Counting Received first lets the ?SSI check look only at lines sent after the
            // forget. The OK answer to the confirmation is recorded in Alerts.
            int sent = Product.Received.Count;
            await Ui(() => vm.ForgetAccessPointCommand.Execute(null));
            await Until(() => Product.Ssid == "" && vm.NetworkModel.WAN_ipaddr == "0.0.0.0");
            Assert.Contains("Alert: Forget Wi-Fi Network: Select OK to forget the connected Wi-Fi Network. -> OK", PhoneServices.Alerts);
            await Until(() => Product.Received.Skip(sent).Contains("?SSI"), 10);

            // Joined where no address is given (a static setting with none): the app asks again a
            // few times, then stops and is no longer busy.
            Product.Wan.Static = true;
            await Ui(() => vm.ScanWiFiCommand.Execute(null));
            await Until(() => Top is WiFiAccessPoint);
            list = (WiFiAccessPointViewModel)Top.BindingContext;
            await Until(() => list.AccessPointList.Count == 4);
            // Quiet comes before the count, so lines from the list page's own reads are not
            // counted with the ?WAN requests that follow the join.
            await Quiet();
            sent = Product.Received.Count;
            await Ui(() => list.SelectedAccessPoint = list.AccessPointList.First(a => a.Ssid == "Cafe"));
            await Until(() => Top is RootMasterDetailPage);
            await Until(() => !GlobalResources.Current.IsBusy, 30);
            // Checks the ?WAN requests sent after the join against the two given numbers.
            await AskedThenStopped("?WAN", sent, 1, 12);
        }

        [Fact]
        public async Task WiFiStaticAddressIsSetAndAnInvalidOneFlagged()
        {
            var (_, vm) = await OpenConfiguration();
            await Ui(() => vm.WiFiDHCPCommand.Execute(null));
            await Until(() => Top is StaticIP && !vm.IsBusy);
            var staticIP = (StaticIP)Top;
            // WiFiDHCPCommand opens StaticIP for the Wi-Fi side, so IsEthernet is false.
            Assert.False(vm.NetworkModel.IsEthernet);

            await Ui(() => vm.NetworkModel.WAN_dhcp = false);
            var gateway = staticIP.FindByName<Entry>("Gateway");
            // An edit left unconfirmed is undone, also when focus goes straight on to the next entry.
            var mask = FindAll<Entry>(staticIP)[6];
            string maskBefore = mask.Text;
            void Focus(Entry entry, bool focused) => ((IVisualElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
            await Ui(() =>
            {
                Focus(mask, true);
                mask.Text = "255.255.0.0";
                Focus(mask, false);
                Focus(gateway, true);
            });
            // The pauses give the page's focus handling time to act before the checks.
            await Task.Delay(300);
            Assert.Equal(maskBefore, mask.Text);
            await Ui(() => Focus(gateway, false));
            await Task.Delay(300);
            var set = Find<Button>(staticIP, b => b.Text == "SET");
            Assert.True(gateway.IsEnabled);
            Assert.True(set.IsEnabled);
            // 300 is outside the 0–255 range of an IPv4 part, so the gateway turns red and SET is
            // disabled. Clicking SET anyway must send no #WIP line.
            await Ui(() => gateway.Text = "192.168.1.300");
            Assert.Equal(Color.Red, gateway.TextColor);
            Assert.False(set.IsEnabled);
            await Ui(() => ((IButtonController)set).SendClicked());
            Assert.DoesNotContain(Product.Received, l => l.StartsWith("#WIP"));
            // With a valid address, mask and gateway, SET is enabled again. Storing makes the
            // product's WAN static with these values.
            await Ui(() =>
            {
                vm.NetworkModel.WAN_ipaddr = "192.168.1.60";
                vm.NetworkModel.WAN_netmask = "255.255.255.0";
                gateway.Text = "192.168.1.1";
            });
            Assert.True(set.IsEnabled);
            await Ui(() => ((IButtonController)set).SendClicked());
            await Until(() => Top is RootMasterDetailPage);
            await Until(() => Product.Wan.Static && Product.Wan.Ip == "192.168.1.60" && Product.Wan.Gateway == "192.168.1.1");

            // Leaving without setting puts the DHCP flag back.
            await Ui(() => vm.WiFiDHCPCommand.Execute(null));
            await Until(() => Top is StaticIP && !vm.IsBusy);
            // The DHCP flag is flipped and the page is left without SET. The false stored earlier
            // must come back.
            await Ui(() => vm.NetworkModel.WAN_dhcp = true);
            await Ui(() => vm.ExitDHCPCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage);
            Assert.False(vm.NetworkModel.WAN_dhcp);
        }

        [Fact]
        public async Task EthernetStaticAddressIsSet()
        {
            var (_, vm) = await OpenConfiguration();
            await Ui(() => vm.EthernetDHCPCommand.Execute(null));
            await Until(() => Top is StaticIP && !vm.IsBusy);
            Assert.True(vm.NetworkModel.IsEthernet);
            var set = Find<Button>(Top, b => b.Text == "SET");
            // A DNS address with only three parts keeps SET disabled until it has four. Success
            // shows the Ethernet DHCP/Static toast and makes the product's LAN static with the new
            // address.
            await Ui(() =>
            {
                vm.NetworkModel.LAN_dhcp = false;
                vm.NetworkModel.LAN_ipaddr = "192.168.1.70";
                vm.NetworkModel.LAN_dns1 = "9.9.9";
            });
            Assert.False(set.IsEnabled);
            await Ui(() => vm.NetworkModel.LAN_dns1 = "9.9.9.9");
            await Ui(() => ((IButtonController)set).SendClicked());
            await Toast("Store Successful.", "Ethernet DHCP/Static");
            Assert.True(Product.Lan.Static);
            Assert.Equal("192.168.1.70", Product.Lan.Ip);
        }
    }
}
