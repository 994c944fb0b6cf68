// Stand-in for the phone's Bluetooth radio and adapter behind Plugin.BLE's CrossBluetoothLE.Current
// (the package is not served). It scans for the one simulated product, connects to it and lets a
// test or the host switch the radio off and on.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public class SimulatedBluetoothLE : IBluetoothLE
    {
        private readonly SimulatedAdapter adapter;

        public SimulatedBluetoothLE()
        {
            adapter = new SimulatedAdapter(this);
        }

        public BluetoothState State { get; private set; } = BluetoothState.On;
        public IAdapter Adapter => adapter;
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        /// <summary>
        /// The product in range of this phone.
        /// </summary>
        public SimulatedProduct Product { get; } = new SimulatedProduct();

        /// <summary>
        /// Switches the radio, as the user does in the phone's settings. Switching it off drops the
        /// link to the product.
        /// </summary>
        public void SetState(BluetoothState state)
        {
            var old = State;
            State = state;
            if (state != BluetoothState.On)
            {
                Product.Disconnect();
            }
            StateChanged?.Invoke(this, new BluetoothStateChangedArgs(old, state));
        }
    }

    public class SimulatedAdapter : IAdapter
    {
        private readonly SimulatedBluetoothLE radio;
        private CancellationTokenSource scan;

        public SimulatedAdapter(SimulatedBluetoothLE radio)
        {
            this.radio = radio;
        }

        public int ScanTimeout { get; set; } = 10000;
        public ScanMode ScanMode { get; set; }
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        /// <summary>
        /// Runs until ScanTimeout passes, the scan is stopped or a new scan replaces it; the product
        /// is reported once, a moment after the start, when it is in range and advertises one of
        /// the services asked for. A radio that is off cannot scan.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids)
        {
            if (radio.State != BluetoothState.On)
            {
                throw new InvalidOperationException("Bluetooth is off");
            }
            scan?.Cancel();
            var token = (scan = new CancellationTokenSource(ScanTimeout)).Token;
            try
            {
                await Task.Delay(300, token);
                var product = radio.Product;
                if (radio.State == BluetoothState.On && product.InRange
                    && product.AdvertisementRecords.Any(r => serviceUuids.Contains(r.ServiceUuid)))
                {
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = product });
                }
                await Task.Delay(Timeout.Infinite, token);
            }
            catch (TaskCanceledException)
            {
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            scan?.Cancel();
            return Task.CompletedTask;
        }

        public async Task ConnectToDeviceAsync(IDevice device)
        {
            await Task.Delay(100);
            if (radio.State != BluetoothState.On)
            {
                throw new InvalidOperationException("Bluetooth is off");
            }
            ((SimulatedProduct)device).Connect();
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            ((SimulatedProduct)device).Disconnect();
            return Task.CompletedTask;
        }
    }
}
