/*
 * Drives one Bluetooth LE link through Plugin.BLE, all as static state. A scan filtered to one
 * service UUID reports each device it finds through BleDevice and DeviceFoundEvent.
 * BleConnectDevice connects, then OpenComs finds the service and characteristic, subscribes to
 * notifications and asks for an MTU. Incoming bytes are gathered into newline-ended lines that go
 * to ReceivedEvent and the shared Parser, while BleSendCommand adds a newline and SendData writes
 * the text in MTU-sized chunks. On Disconnected, OnConnectStateChanged drops the device, detaches
 * the notification handler and empties the receive buffer.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor.BLE
{
    public static class Base
    {
        public static IAdapter adapter;
        public static IService service;
        public static IBluetoothLE bluetoothBLE;

        /// <summary>
        /// Set by BleConnectDevice and reset to null on every Disconnected state; BleSendCommand
        /// sends nothing while it is null.
        /// </summary>
        private static IDevice currentDevice;
        private static ICharacteristic characteristic;
        /// <summary>
        /// Counts reconnect attempts within one BleConnectDevice chain; reset to 0 as each call
        /// returns.
        /// </summary>
        private static int connectionRetry = 0;
        /// <summary>
        /// Chunk size for SendData, taken from RequestMtuAsync; it stays 0 until a connection has
        /// negotiated one, and with 0 SplitIntoParts yields no chunks at all.
        /// </summary>
        private static int MTUValue;
        private static byte[] data;
        private static StringBuilder s = new StringBuilder();
        /// <summary>
        /// Result of the latest connection attempt; a retried BleConnectDevice call sets it and the
        /// outer call returns it.
        /// </summary>
        private static bool IsConnected;
        /// <summary>
        /// Bytes of the line being received; kept across notifications so a line split over several
        /// packets is joined.
        /// </summary>
        private static List<byte> byteList = new List<byte>();
        /// <summary>
        /// The one Parser instance that every received line is fed to.
        /// </summary>
        private static Parser Parser = new Parser();


        public static CancellationTokenSource tokenSource;

        private static BleConnectState connectState;
        public static BleConnectState ConnectState
        {
            get { return connectState; }
        }

        private static BleScanningState scanningState;
        public static BleScanningState ScanningState
        {
            get { return scanningState; }
        }

        #region Events & CallBacks

        /// <summary>
        /// Event to notify UI Classes
        /// </summary>
        public static event EventHandler<BleConnectState> ConnectStateChanged;
        public static event EventHandler<BleScanningState> ScanningStateChanged;
        public static event EventHandler<string> ReceivedEvent;
        public static event EventHandler<IDevice> DeviceFoundEvent;
        /// <summary>
        /// Raises DeviceFoundEvent with the device as both sender and argument.
        /// </summary>
        public static void DeviceFoundMessageEvent(IDevice value)
        {
            DeviceFoundEvent?.Invoke(value, value);
        }

        private static IDevice bleDevice;
        public static IDevice BleDevice
        {
            get { return bleDevice; }
            // Every assignment raises DeviceFoundEvent, even when the same device is reported
            // again.
            set
            {
                bleDevice = value;
                DeviceFoundMessageEvent(value);
            }
        }


        #endregion


        /// <summary>
        /// Starts a bluetooth scan
        /// </summary>
        public static async Task<bool> BleStartScan()
        {
            // Resets both cached states without raising their events; only the Scanning change
            // below is announced.
            scanningState = BleScanningState.NotScanning;
            connectState = BleConnectState.Disconnected;

            adapter = CrossBluetoothLE.Current.Adapter;
            // The scan ends on its own after 45 s if BleStopScan is not called first.
            adapter.ScanTimeout = 45000;
            adapter.ScanMode = ScanMode.LowLatency;
            OnScanningStateChanged(BleScanningState.Scanning);
            // The handler is attached only for the span of this await and detached when the scan
            // completes or throws, so it is never attached twice across scans.
            adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
            try
            {
                // Only devices advertising GUID_Discovery are reported, and the await returns once
                // scanning ends by timeout or stop.
                await adapter.StartScanningForDevicesAsync(new Guid[] { Guid.Parse(Guids.GUID_Discovery) });
            }
            finally
            {
                OnScanningStateChanged(BleScanningState.NotScanning);
                adapter.DeviceDiscovered -= Adapter_DeviceDiscovered;
            }
            // Returns true whenever the scan ends without throwing; found devices reach callers
            // only through the event.
            return true;
        }

        /// <summary>
        /// Stops a bluetooth scan
        /// </summary>
        public static async void BleStopScan()
        {
            // There is nothing to stop before BleStartScan has set the adapter.
            if (adapter == null)
                return;

            await adapter.StopScanningForDevicesAsync();
            OnScanningStateChanged(BleScanningState.NotScanning);
        }

        /// <summary>
        /// Logs each discovery and publishes it through BleDevice; with several discoveries in one
        /// scan, BleDevice holds the last one.
        /// </summary>
        private static void Adapter_DeviceDiscovered(object sender, DeviceEventArgs a)
        {
            Console.WriteLine("********************************************* ");
            Console.WriteLine("GetHashCode - " + a.Device.GetHashCode());
            Console.WriteLine("GetType - " + a.Device.GetType());
            Console.WriteLine("Id - " + a.Device.Id);
            Console.WriteLine("Name - " + a.Device.Name);
            Console.WriteLine("NativeDevice - " + a.Device.NativeDevice);
            Console.WriteLine("********************************************* ");

            foreach (var itm in a.Device.AdvertisementRecords)
            {
                Console.WriteLine(itm.ToString());
            }
            BleDevice = a.Device;
        }

        /// <summary>
        /// Connects to a bluetooth device
        /// </summary>
        /// <param name="device"></param>
        public static async Task<bool> BleConnectDevice(IDevice device)
        {
            // BleStopScan is async void, so the stop is not awaited before the connect begins.
            BleStopScan();
            currentDevice = device;
            // A null device returns false without changing the connection state.
            if (currentDevice == null)
                return false;

            try
            {
                await adapter.ConnectToDeviceAsync(currentDevice);
                // The connection counts as made only when OpenComs also finds the service and
                // characteristic and subscribes.
                IsConnected = await OpenComs();
            }
            catch (Plugin.BLE.Abstractions.Exceptions.DeviceConnectionException ex)
            {
                Console.WriteLine($"DeviceConnectionException {ex}");

                // Retries by recursion: the first three failures each raise the counter and call
                // again, and a fourth failure sets IsConnected false. The inner call's return
                // value is discarded; its outcome reaches the caller through the static
                // IsConnected.
                if (connectionRetry < 3)
                {
                    connectionRetry++;
                    await BleConnectDevice(currentDevice);
                }
                else
                {
                    IsConnected = false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                IsConnected = false;
            }
            // Reset here so the next connect starts with the full retry count; nested calls reset
            // it as they unwind.
            connectionRetry = 0;
            return IsConnected;
        }

        /// <summary>
        /// Runs an async action on the UI thread and returns a task that completes or faults when
        /// that action does, so code on other threads can await UI-thread work.
        /// </summary>
        public static Task OnMainThreadAsync(Func<Task> action)
        {
            var tcs = new TaskCompletionSource<object>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }

        private static async Task<bool> OpenComs()
        {
            try
            {
                //Don't remove this, required to get BLE ready
                var serv = await currentDevice.GetServicesAsync();
                foreach (var s in serv)
                {
                    await s.GetCharacteristicsAsync();
                }

                // Four fixed 250 ms pauses in this method add about 1 s to every connect.
                await Task.Delay(250);
                service = await currentDevice.GetServiceAsync(Guid.Parse(Guids.GUID_Service));
                await Task.Delay(250);
                characteristic = await service.GetCharacteristicAsync(Guid.Parse(Guids.GUID_Characteristic));
                await Task.Delay(250);
                // Attached before StartUpdatesAsync; Unsubscribe removes it again on disconnect.
                characteristic.ValueUpdated += Characteristic_ValueUpdate;
                await characteristic.StartUpdatesAsync();

                // Asks for a 60-byte MTU; the value the platform grants becomes the chunk size
                // used by SendData.
                MTUValue = await currentDevice.RequestMtuAsync(60);
                await Task.Delay(250);

                // Connected is announced only after every step above has succeeded.
                OnConnectStateChanged(BleConnectState.Connected);
            }
            catch (Plugin.BLE.Abstractions.Exceptions.DeviceConnectionException ex)
            {
                Console.WriteLine($"DeviceConnectionException {ex}");
                // Failures return false without raising Disconnected, so connectState keeps its
                // previous value.
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the notification stream on byte 10 (line feed): the bytes before it form one
        /// UTF-8 line and the line feed itself is dropped. Example: packets 2A 41 then 4F 4B 0A
        /// yield the single line "*AOK".
        /// </summary>
        private static void Characteristic_ValueUpdate(object o, CharacteristicUpdatedEventArgs args)
        {
            byte[] result = args.Characteristic.Value;

            foreach (byte itm in result)
            {
                if (itm == 10)
                {
                    var resultMessage = Encoding.UTF8.GetString(byteList.ToArray());
                    // Each line is raised on ReceivedEvent before the Parser handles it.
                    ReceivedMessageEvent(resultMessage);
                    Parser.Init(resultMessage);
                    // Bytes after the line feed in the same packet start the next line in the
                    // emptied buffer.
                    byteList.Clear();
                }
                else
                {
                    byteList.Add(itm);
                }
            }
        }

        /// <summary>
        /// On iOS the result is SendData's own result; on Android it is true once the main-thread
        /// write has finished, whatever SendData returned; on any other platform it stays false.
        /// </summary>
        public static async Task<bool> BleSendCommand(string value)
        {
            bool res = false;
            if (currentDevice != null)
            {
                try
                {
                    string input = value + Environment.NewLine;

                    if (Device.RuntimePlatform == "iOS")
                    {
                        await Task.Run(async () =>
                        {
                            res = await SendData(input);
                        });
                    }

                    if (Device.RuntimePlatform == "Android")
                    {
                        // Runs the write on the UI thread and blocks a pool thread until it
                        // finishes, so the caller awaits without blocking the UI thread.
                        res = await Task.Run(() =>
                        {
                            var tcs = new TaskCompletionSource<bool>();
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await SendData(input);
                                tcs.TrySetResult(true);
                            });
                            tcs.Task.Wait();
                            return true;
                        });
                    }
                }
                catch (Plugin.BLE.Abstractions.Exceptions.DeviceConnectionException ex)
                {
                    // Any exception marks the link Disconnected, which also drops the current
                    // device and the receive buffer.
                    OnConnectStateChanged(BleConnectState.Disconnected);
                    Console.WriteLine($"DeviceSendException {ex}");
                }
                catch (Exception ex)
                {
                    OnConnectStateChanged(BleConnectState.Disconnected);
                    Console.WriteLine($"SendException {ex}");
                }
            }
            // False when no device is connected or the send threw.
            return res;
        }

        /// <summary>
        /// Extension method that cuts a string into consecutive pieces of partLength characters,
        /// the last one shorter. Example: "ABCDEFG" with 3 gives "ABC", "DEF", "G". Null or empty
        /// input, or a partLength of 0 or less, gives an empty list.
        /// </summary>
        public static List<string> SplitIntoParts(this string s, int partLength)
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(s) && partLength > 0)
            {
                for (int i = 0; i < s.Length; i += partLength)
                {
                    parts.Add(s.Substring(i, Math.Min(partLength, s.Length - i)));
                }
            }
            return parts;
        }


        /// <summary>
        /// Writes the chunks in order. On iOS each write races a 5 s delay; a timed-out write sets
        /// result false but the loop goes on, so the return value reflects the last chunk. On
        /// Android result is never set true, so the method returns false there.
        /// </summary>
        private static async Task<bool> SendData(string input)
        {
            bool result = false;
            // With MTUValue 60, a 130-character input becomes chunks of 60, 60 and 10 characters.
            var inputParts = SplitIntoParts(input, MTUValue);

            foreach (var itm in inputParts)
            {
                data = Encoding.UTF8.GetBytes(itm);

                try
                {
                    System.Diagnostics.Debug.WriteLine("Sending - " + itm);

                    if (Device.RuntimePlatform == "iOS")
                    {
                        int timeout = 5000; //ms
                        var task = characteristic.WriteAsync(data);
                        if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
                        {
                            await task;
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }
                    }

                    if (Device.RuntimePlatform == "Android")
                    {
                        await characteristic.WriteAsync(data);
                    }
                }
                catch (Exception e)
                {
                    // An exception on one chunk ends the loop, so no part of the command after it
                    // is sent.
                    result = false;
                    System.Diagnostics.Debug.WriteLine(e.Message);
                    // On Android a failed chunk also calls SendFailed, which stops pinging and
                    // disconnects.
                    if (Device.RuntimePlatform == "Android")
                        PingTimer.SendFailed();
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Disconnect the user from the current device
        /// </summary>
        public static async Task<bool> BleDisconnectDevice()
        {
            // With no current device it returns true without doing anything; a failed disconnect
            // is logged and still returns true.
            if (currentDevice != null)
            {
                try
                {
                    await adapter.DisconnectDeviceAsync(currentDevice);
                    // Disconnected is raised only after the adapter disconnect succeeds.
                    OnConnectStateChanged(BleConnectState.Disconnected);
                    Unsubscribe();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Disconnect Error: " + e);
                }
            }
            return true;

        }

        /// <summary>
        /// Does nothing before a connection has set characteristic; Unsubscribe is reached both from
        /// BleDisconnectDevice and from OnConnectStateChanged.
        /// </summary>
        private static void Unsubscribe()
        {
            if (characteristic != null)
                characteristic.ValueUpdated -= Characteristic_ValueUpdate;
        }


        /// <summary>
        /// Event Handler for a changed connection state
        /// </summary>
        /// <param name="newConnectState"></param>
        private static void OnConnectStateChanged(BleConnectState newConnectState)
        {
            // Stored before handlers run, so ConnectState already reads the new value inside them.
            connectState = newConnectState;

            if (newConnectState == BleConnectState.Disconnected)
            {
                // Dropping the device and clearing byteList means a half-received line is never
                // joined with data from the next connection.
                currentDevice = null;
                Unsubscribe();
                s.Clear();
                byteList.Clear();
            }
            EventHandler<BleConnectState> handler = ConnectStateChanged;
            if (handler != null)
            {
                // Handlers receive the new state as both sender and argument.
                handler(connectState, newConnectState);
            }
        }

        /// <summary>
        /// Records the scanning state and raises ScanningStateChanged with the value as both sender
        /// and argument.
        /// </summary>
        private static void OnScanningStateChanged(BleScanningState value)
        {
            scanningState = value;
            ScanningStateChanged?.Invoke(value, value);
        }

        /// <summary>
        /// Public so Parser can also raise ReceivedEvent for unsolicited lines.
        /// </summary>
        public static void ReceivedMessageEvent(string value)
        {
            ReceivedEvent?.Invoke(value, value);
        }


    }
}
