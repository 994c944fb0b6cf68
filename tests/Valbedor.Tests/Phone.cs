using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Valbedor.BLE;
using Valbedor.Host;
using Xamarin.Forms;
using Xunit;

namespace Valbedor.Tests
{
    /// <summary>
    /// The phone the tests hold: the app as the host starts it, the radio and the product in
    /// reach, and the user's taps, run on the UI thread.
    /// </summary>
    public static class Phone
    {
        public static SimulatedBluetoothLE Radio => (SimulatedBluetoothLE)CrossBluetoothLE.Current;
        public static SimulatedProduct Product => Radio.Product;
        public static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;
        public static Page Top => Navigation.Navigation.ModalStack.LastOrDefault() ?? Navigation.CurrentPage;

        /// <summary>
        /// The app started and back on Discovery, disconnected, with a product fresh from the factory.
        /// </summary>
        public static async Task<Discovery> Home()
        {
            if (Program.App == null)
            {
                await Program.Start();
            }
            // The user accepts what they are asked, but leaves a reboot for later.
            PhoneServices.AnswerAlert = alert => alert.Accept != null && alert.Title != "Reboot Required";
            PhoneServices.AnswerActionSheet = sheet => sheet.Cancel;
            if (Radio.State != BluetoothState.On)
            {
                Radio.SetState(BluetoothState.On);
            }
            if (Base.ConnectState == BleConnectState.Connected)
            {
                // What the last tap started (a page coming back and fetching) finishes first.
                await Task.Delay(1000);
                await Until(() => !CommandV2.IsGetting, 60);
                await Base.BleDisconnectDevice();
            }
            Product.FactoryReset();
            Product.InRange = Product.Connectable = Product.Answering = true;
            Product.MainUpdate = Product.NetUpdate = null;
            Product.UpdateResult = "ok";
            // As in a newly started app, no network notification has come yet.
            NetworkModel.Instance.LANState = NetworkModel.Instance.WANState = NetworkModel.Instance.WPSState = null;
            await Ui(async () =>
            {
                while (Navigation.Navigation.ModalStack.Count > 0)
                    await Navigation.Navigation.PopModalAsync(false);
                await Navigation.PopToRootAsync(false);
            });
            await Until(() => Top is Discovery);
            // Pages left behind are let go, so their bindings no longer follow the models. As in a
            // newly started app, none of them still listens to the sections' static TappedEvent
            // (the wizard's pages subscribe and never leave it).
            typeof(AccordionSectionView).GetField(nameof(AccordionSectionView.TappedEvent), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            // Discovery coming back scans by itself; one left idle with nothing found is rescanned.
            await Task.Delay(500);
            var discovery = (Discovery)Top;
            var vm = (DiscoveryViewModel)discovery.BindingContext;
            if (!vm.IsScanning && vm.DeviceList.Count == 0)
            {
                await Ui(() => vm.SearchDevice.Execute(null));
            }
            return discovery;
        }

        /// <summary>
        /// Taps the product in Discovery's list, as the user does, and waits for the page it leads to.
        /// </summary>
        public static async Task<T> ConnectFromDiscovery<T>(bool wizardDone, Action setUp = null) where T : Page
        {
            var discovery = await Home();
            Product.Config["wizard"] = wizardDone ? "on" : "off";
            setUp?.Invoke();
            var vm = (DiscoveryViewModel)discovery.BindingContext;
            await Until(() => vm.DeviceList.Count == 1);
            await Ui(() => vm.ConnectSelectedCommand.Execute(vm.DeviceList[0]));
            await Until(() => Top is T, 15);
            await Quiet();
            return (T)Top;
        }

        /// <summary>
        /// Waits until the app has read what it reads on its own, as a user waits for the page to fill:
        /// the product has been sent nothing for a moment and no fetch holds the link.
        /// </summary>
        public static async Task Quiet()
        {
            for (int seen = -1; seen != Product.Received.Count; await Task.Delay(700))
            {
                seen = Product.Received.Count;
            }
            await Until(() => !CommandV2.IsGetting, 30);
        }

        /// <summary>
        /// The product was sent the query between min and max times since it had received sent
        /// lines, and is sent it no more.
        /// </summary>
        public static async Task AskedThenStopped(string query, int sent, int min, int max)
        {
            int asked = Product.Received.Skip(sent).Count(l => l == query);
            Assert.InRange(asked, min, max);
            await Task.Delay(2000);
            Assert.Equal(asked, Product.Received.Skip(sent).Count(l => l == query));
        }

        /// <summary>
        /// From Discovery, scans and connects as Discovery does, but without the pages it opens.
        /// </summary>
        public static async Task<SimulatedProduct> Connect()
        {
            await Home();
            var found = new TaskCompletionSource<IDevice>();
            EventHandler<IDevice> onFound = (s, d) => found.TrySetResult(d);
            Base.DeviceFoundEvent += onFound;
            _ = Base.BleStartScan();
            var device = await found.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Base.DeviceFoundEvent -= onFound;
            Assert.True(await Base.BleConnectDevice(device));
            return Product;
        }

        /// <summary>
        /// The page shown in the main page's detail, inside the detail's navigation.
        /// </summary>
        public static Page DetailPage(RootMasterDetailPage root) => ((NavigationPage)root.Detail).CurrentPage;

        /// <summary>
        /// The elements below root that are T, in the order the page holds them.
        /// </summary>
        public static List<T> FindAll<T>(Element root) where T : Element
        {
            var found = new List<T>();
            foreach (Element child in ((IElementController)root).LogicalChildren)
            {
                if (child is T element)
                    found.Add(element);
                found.AddRange(FindAll<T>(child));
            }
            return found;
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            FindAll<T>(root).FirstOrDefault(e => match == null || match(e));

        public static Task Ui(Action action) => PlatformServices.UiThread.Invoke(() => { action(); return Task.CompletedTask; });

        public static Task Ui(Func<Task> action) => PlatformServices.UiThread.Invoke(action);

        /// <summary>
        /// Waits until the condition holds, looking at the app from its UI thread as the screen does.
        /// </summary>
        public static async Task Until(Func<bool> condition, int seconds = 5)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            for (bool met = false; !met; await Task.Delay(20))
            {
                await Ui(() => met = condition());
                Assert.True(met || DateTime.Now < end, "timed out");
            }
        }
    }
}
