/*
 * Walks the first-time setup wizard through the page, its view model and its carousel, using the
 * shared Phone helpers that drive the UI and the simulated Product. OpenWizard connects from
 * discovery to a product whose setup is not done, then waits for the wizard's opening reads.
 * ShowStep presses Next until the wanted step is the visible carousel view. The tests cover
 * naming, output, Ethernet, WPS and access-point joins with their retry limits, finishing setup,
 * and losing the Bluetooth radio. Some tests wait for real time to pass so that retries and late
 * page changes have a chance to happen.
 */
using System.Linq;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Valbedor.BLE;
using Xamarin.Forms;
using Xunit;
using static Valbedor.Tests.Phone;

namespace Valbedor.Tests
{
    /// <summary>
    /// The first-time setup, from the wizard the app opens for a product not yet set up.
    /// </summary>
    public class WizardTests
    {
        private static async Task<(Wizard page, WizardViewModel vm, CarouselViewControl carousel)> OpenWizard()
        {
            int sent = 0;
            // The callback records how many lines the product has received at that moment, and the
            // wait below skips that many, so only queries sent after that point count.
            var wizard = await ConnectFromDiscovery<Wizard>(wizardDone: false, () => sent = Product.Received.Count);
            var vm = (WizardViewModel)wizard.BindingContext;
            // The wizard reads the name, output and network first.
            await Until(() => Product.Received.Skip(sent).Contains("?SSI"));
            return (wizard, vm, wizard.FindByName<CarouselViewControl>("carouselWizard"));
        }

        /// <summary>The network step's "Not connected / Connecting... / Connected" line.</summary>
        private static Label Status(WizardNetworkType step) => Find<Label>(step, l => new[] { "Not connected", "Connecting...", "Connected" }.Contains(l.Text));

        /// <summary>
        /// The carousel's content is a Grid holding every step, with exactly one visible. Single
        /// throws if none, or more than one, is visible.
        /// </summary>
        private static View Shown(CarouselViewControl carousel) => ((Grid)carousel.Content).Children.Single(v => v.IsVisible);

        internal static async Task<T> ShowStep<T>(WizardViewModel vm, CarouselViewControl carousel) where T : View
        {
            while (!(Shown(carousel) is T))
            {
                int position = vm.Wizard_Position;
                // Each press waits for the position to rise by one before the next check, so a
                // slow step change cannot swallow a second press.
                await Ui(() => vm.Wizard_NextCommand.Execute(null));
                await Until(() => vm.Wizard_Position == position + 1);
            }
            return (T)Shown(carousel);
        }

        [Fact]
        public async Task NextAndBackMoveThroughTheStepsAndExitReturnsToDiscovery()
        {
            var (_, vm, carousel) = await OpenWizard();
            Assert.IsType<WizardMain>(Shown(carousel));
            await ShowStep<WizardConnections>(vm, carousel);
            Assert.True(vm.ShowBack);
            await Ui(() => vm.Wizard_BackCommand.Execute(null));
            await Until(() => Shown(carousel) is WizardMain && !vm.ShowBack);
            await ShowStep<WizardComplete>(vm, carousel);
            // Every step view shares the one view model as its BindingContext, so the steps read
            // and write the same state.
            Assert.All(((System.Collections.IEnumerable)carousel.ItemsSource).Cast<View>(), v => Assert.Same(vm, v.BindingContext));

            // Exit disconnects the product as well as leaving the wizard.
            await Ui(() => vm.Wizard_ExitCommand.Execute(null));
            await Until(() => Top is Discovery);
            Assert.Equal(BleConnectState.Disconnected, Base.ConnectState);
        }

        [Fact]
        public async Task DeviceNameIsStoredAndAnEmptyNameIsRefused()
        {
            var (_, vm, carousel) = await OpenWizard();
            var step = await ShowStep<WizardDeviceName>(vm, carousel);
            var entry = Find<Entry>(step);
            await Until(() => entry.Text == "Valbedor");

            // An empty name, even when completed, sends no #CGV devicename line. The 300 ms pause
            // gives one a chance to appear.
            await Ui(() => { entry.Text = ""; ((IEntryController)entry).SendCompleted(); });
            await Task.Delay(300);
            Assert.DoesNotContain(Product.Received, l => l.StartsWith("#CGV devicename"));

            await Ui(() => { entry.Text = "Kitchen"; ((IEntryController)entry).SendCompleted(); });
            await Until(() => Product.Config["devicename"] == "Kitchen");
            // Reading the name back shows that the product now holds it.
            await ConfigurationModel.Instance.Config_GetDeviceName();
            Assert.Equal("Kitchen", ConfigurationModel.Instance.DeviceNameTitle);
        }

        [Fact]
        public async Task OutputStepStoresMhr()
        {
            var (_, vm, carousel) = await OpenWizard();
            var step = await ShowStep<WizardOutput>(vm, carousel);
            // Each switch change is stored straight away as mhr "on" or "off".
            await Ui(() => Find<Switch>(step).IsToggled = true);
            await Until(() => Product.Config["mhr"] == "on");
            await Ui(() => Find<Switch>(step).IsToggled = false);
            await Until(() => Product.Config["mhr"] == "off");
        }

        [Fact]
        public async Task EthernetStepWaitsForTheCableAndAnAddress()
        {
            Product.Lan.Ip = "0.0.0.0";
            var (page, vm, carousel) = await OpenWizard();
            Product.Lan.Ip = "0.0.0.0";
            // The query loads the address set just above, so the model holds none when the step
            // opens.
            await NetworkModel.Instance.Query_LAN();
            var step = await ShowStep<WizardNetworkType>(vm, carousel);
            var back = Find<Button>(page, b => b.Command == vm.Wizard_BackCommand);
            Assert.True(back.IsVisible);
            var status = Status(step);
            await Ui(() => ((IButtonController)Find<Button>(step, b => b.Text == "ETHERNET")).SendClicked());
            // Before the cable is connected, the step shows the status line and Cancel but hides
            // Next.
            await Until(() => vm.Show_EthernetConnection && vm.ShowCancel && status.IsVisible && status.Text == "Not connected");
            Assert.False(vm.ShowNext);

            // The cable goes in: the product reports the link, then gets its address.
            Product.Notify("!LAN connected");
            await Until(() => status.IsVisible && status.Text == "Connecting...");
            Product.Lan.Ip = "192.168.1.23";
            // Once the address is read, Next appears and the Back button is hidden.
            await Until(() => status.IsVisible && status.Text == "Connected" && vm.ShowNext, 15);
            Assert.Equal("192.168.1.23", NetworkModel.Instance.LAN_ipaddr);
            Assert.False(back.IsVisible);

            // Unplugged and plugged in again where no address is given: the app asks again a few
            // times, then stops.
            Product.Notify("!LAN disconnected");
            await Until(() => status.Text == "Not connected");
            Product.Lan.Ip = "0.0.0.0";
            int sent = Product.Received.Count;
            Product.Notify("!LAN connected");
            await Until(() => status.Text == "Connecting...");
            // The long pause leaves time for every retry, so AskedThenStopped can check that ?LAN
            // was asked again after sent and then no more.
            await Task.Delay(17000);
            await AskedThenStopped("?LAN", sent, 1, 12);
            // When the retries stop, the status stays at "Connecting..." rather than changing.
            Assert.Equal("Connecting...", status.Text);
        }

        [Fact]
        public async Task WpsJoinsTheNetworkAndThePageClosesWhenTheProductIsReady()
        {
            var (_, vm, carousel) = await OpenWizard();
            var status = Status(await ShowStep<WizardNetworkType>(vm, carousel));
            await Ui(() => vm.WiFiConnectionMethodCommand.Execute(null));
            // Left with the phone's back button, the page no longer closes a page on a restart.
            await Ui(() => vm.EnableWPSCommand.Execute(null));
            // The WPS page is opened and closed without being used, then the access-point list is
            // opened.
            await Until(() => Top is WPSEnabled);
            await Ui(() => Navigation.Navigation.PopModalAsync());
            await Ui(() => vm.ScanWiFiCommand.Execute(null));
            await Until(() => Top is WiFiAccessPoint);
            // The product restarts. The access-point page is still on top 1.5 s later, so the
            // earlier WPS page did not close it.
            Product.Notify("!BOT", "!RDY");
            await Task.Delay(1500);
            Assert.IsType<WiFiAccessPoint>(Top);
            await Ui(() => Navigation.Navigation.PopModalAsync());

            await Ui(() => vm.EnableWPSCommand.Execute(null));
            await Until(() => Top is WPSEnabled);
            var wps = (WPSEnabledViewModel)Top.BindingContext;
            // A real WPS run: state "1" while it runs, then "2" with full progress, after which
            // the page closes itself back to the wizard.
            await Ui(() => wps.EnableWPSCommand.Execute(null));
            await Until(() => wps.WpsState == "1");
            await Until(() => wps.WpsState == "2", 25);
            Assert.Equal(1f, wps.WpsProgress);
            await Until(() => Top is Wizard);
            await Until(() => status.IsVisible && status.Text == "Connected" && vm.ShowNext, 15);
            Assert.Equal("HomeNet", NetworkModel.Instance.WAN_ssid);
        }

        [Fact]
        public async Task AccessPointListJoinsASecuredNetworkWithItsPassword()
        {
            var (_, vm, carousel) = await OpenWizard();
            await ShowStep<WizardNetworkType>(vm, carousel);
            await Ui(() => vm.WiFiConnectionMethodCommand.Execute(null));
            async Task Join()
            {
                await Ui(() => vm.ScanWiFiCommand.Execute(null));
                await Until(() => Top is WiFiAccessPoint);
                var list = (WiFiAccessPointViewModel)Top.BindingContext;
                // The list is complete at four entries: three networks plus the entry for choosing
                // another.
                await Until(() => list.AccessPointList.Count == 4);
                await Ui(() => list.SelectedAccessPoint = list.AccessPointList.First(a => a.Ssid == "Upstairs"));
                // Choosing a secured network shows the connect controls, which need a passphrase.
                Assert.True(list.ShowAccessPointConnect);
                list.AccessPointModel.Passphrase = "battery staple";
                await Quiet();
                await Ui(() => list.ConnectWiFiCommand.Execute(null));
                await Until(() => Top is Wizard);
            }

            // The first time the product gets no address (a static setting with none): the app
            // asks again a few times, then stops and is no longer busy.
            Product.Wan.Static = true;
            int sent = Product.Received.Count;
            await Join();
            // NetworkStatus "1" is the state reached while no address comes, before the retries
            // run out.
            await Until(() => vm.NetworkStatus == "1", 10);
            // IsBusy must clear once the retries stop, or the app would stay busy with no address
            // ever arriving.
            await Until(() => !GlobalResources.Current.IsBusy, 30);
            await AskedThenStopped("?WAN", sent, 1, 12);

            Product.Wan.Static = false;
            await Join();
            // The second join gets an address, so the status reaches "2" and Next appears.
            await Until(() => vm.NetworkStatus == "2" && vm.ShowNext, 15);
            Assert.Equal("Upstairs", NetworkModel.Instance.WAN_ssid);
            // The #APC line sends the chosen name, the security type and the passphrase in quotes.
            Assert.Contains("#APC \"Upstairs\" WPA/WPA2 \"battery staple\"", Product.Received);
        }

        [Fact]
        public async Task FinishingMarksSetupDoneAndOpensTheMainPage()
        {
            var (wizard, vm, carousel) = await OpenWizard();
            await ShowStep<WizardComplete>(vm, carousel);
            // Completing setup stores wizard "on", removes the wizard from the navigation stack
            // and opens the main page, with Discovery kept at the root.
            await Ui(() => vm.Wizard_SetupCompleteCommand.Execute(null));
            await Until(() => Top is RootMasterDetailPage, 10);
            Assert.Equal("on", Product.Config["wizard"]);
            Assert.DoesNotContain(wizard, Navigation.Navigation.NavigationStack);
            Assert.IsType<Discovery>(Navigation.Navigation.NavigationStack[0]);

            // The next connection goes straight to the main page.
            await Ui(() => Base.BleDisconnectDevice());
            await Until(() => Top is Discovery);
            var discovery = (DiscoveryViewModel)Top.BindingContext;
            // A fresh search and connect, with the flag now set, skips the wizard.
            await Ui(() => discovery.SearchDevice.Execute(null));
            await Until(() => discovery.DeviceList.Count == 1);
            await Ui(() => discovery.ConnectSelectedCommand.Execute(discovery.DeviceList[0]));
            await Until(() => Top is RootMasterDetailPage, 15);
        }

        [Fact]
        public async Task LinkDroppingDuringTheWizardReturnsToDiscovery()
        {
            var (_, vm, _) = await OpenWizard();
            await Ui(() => vm.ScanWiFiCommand.Execute(null));
            await Until(() => Top is WiFiAccessPoint);
            // Turning the radio off puts the EnableBLE page on top, while the navigation's current
            // page stays Discovery beneath it.
            Radio.SetState(Plugin.BLE.Abstractions.BluetoothState.Off);
            await Until(() => Top is EnableBLE);
            Assert.IsType<Discovery>(Navigation.CurrentPage);
            // The radio reports "on" twice before the page closes: only that page closes.
            await Ui(() =>
            {
                // Both "on" reports are raised in one UI-thread call. Only EnableBLE may close;
                // the access-point page must still be there 500 ms later.
                Radio.SetState(Plugin.BLE.Abstractions.BluetoothState.On);
                Radio.SetState(Plugin.BLE.Abstractions.BluetoothState.On);
            });
            await Until(() => !(Top is EnableBLE));
            await Task.Delay(500);
            Assert.IsType<WiFiAccessPoint>(Top);
            // Closing the access-point page returns to Discovery, since the dropped link has ended
            // the wizard.
            await Ui(() => Navigation.Navigation.PopModalAsync());
            await Until(() => Top is Discovery);
        }
    }
}
