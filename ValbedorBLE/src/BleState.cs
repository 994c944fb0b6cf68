/*
 * Tracks whether the Bluetooth adapter is on, using Plugin.BLE's state-change event, and reacts
 * when it turns off. BLEStatusInit must run first because it sets the bluetoothBLE instance that
 * CheckBLEState reads. A change to Off sets BleEnabled false, stops any scan and disconnects a
 * connected device. A change to On sets BleEnabled true, and every BleEnabled assignment raises
 * BleStateEvent.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    public static class BleState
    {
        static IBluetoothLE bluetoothBLE;
        static Boolean state;
        public static bool bleOff;
        /// <summary>
        /// Event to notify UI Classes
        /// </summary>
        public static event EventHandler<bool> BleStateEvent;
        public static void BleStateMessageEvent(bool value)
        {
            BleStateEvent?.Invoke(value, value);
        }

        private static bool bleEnabled;
        public static bool BleEnabled
        {
            get { return bleEnabled; }
            set
            {
                bleEnabled = value;
                BleStateMessageEvent(value);
            }
        }

        public static void BLEStatusInit()
        {
            bluetoothBLE = CrossBluetoothLE.Current;
            Task.Run(() =>
            {
                // The subscription is made on a pool thread, so the handler may not be attached
                // yet when BLEStatusInit returns.
                bluetoothBLE.StateChanged += bluetoothBLE_StateChanged;
            });
        }


        /// <summary>
        /// Unknown and On count as available and Unavailable and Off as not; any other state
        /// returns the previous result unchanged.
        /// </summary>
        public static async Task<bool> CheckBLEState()
        {
            if (bluetoothBLE.State == BluetoothState.Unknown)
            {
                state = true;
            }
            else if (bluetoothBLE.State == BluetoothState.Unavailable)
            {
                state = false;
            }
            else if (bluetoothBLE.State == BluetoothState.Off)
            {
                state = false;
            }
            else if (bluetoothBLE.State == BluetoothState.On)
            {
                state = true;
            }
            await Task.Delay(100);
            return state;
        }

        private static async void bluetoothBLE_StateChanged(object s, BluetoothStateChangedArgs e)
        {
            // Compares the enum name, so only the exact Off and On states act and transitional
            // states are ignored.
            if (e.NewState.ToString() == "Off")
            {
                BleEnabled = false;
                Base.BleStopScan();
                if (Base.ConnectState == BleConnectState.Connected)
                {
                    await Base.BleDisconnectDevice();
                }
            }

            if (e.NewState.ToString() == "On")
            {
                BleEnabled = true;
            }
        }
    }
}
