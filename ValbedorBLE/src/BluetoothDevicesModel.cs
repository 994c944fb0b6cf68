/*
 * Singleton that manages paired Bluetooth devices through text commands. It lists them with the
 * ?BPL data query and sends connect, disconnect and forget commands built around a quoted address.
 * It also turns incoming BDC and BDD response parameters into static connect and disconnect
 * events. Parsing relies on Utils.SmartSplit producing positional fields.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Valbedor.BLE
{
    public class BluetoothDevicesModel : BaseModel
    {
        /// <summary>
        /// The private constructor together with the static readonly field makes Instance the only
        /// instance.
        /// </summary>
        BluetoothDevicesModel() { }

        static readonly BluetoothDevicesModel instance = new BluetoothDevicesModel();

        public static BluetoothDevicesModel Instance
        {
            get
            {
                return instance;
            }
        }

        public async Task<List<BluetoothPairedModel>> GetPairedDevices()
        {
            List<string> lines = await CommandV2.GetData("?BPL");

            List<BluetoothPairedModel> devList = new List<BluetoothPairedModel>();

            // Each line describes one device: address, friendly name, then a connected flag where
            // "0" means disconnected and any other text means connected; IsBusy always starts
            // false.
            foreach (string line in lines)
            {
                BluetoothPairedModel dev = new BluetoothPairedModel();

                string[] sSplit = Utils.SmartSplit(line);
                // An empty split ends parsing and returns only the devices gathered from earlier
                // lines.
                if (sSplit.Length == 0) return devList;

                dev.Address = sSplit[0];
                dev.FriendlyName = sSplit[1];
                dev.IsConnected = sSplit[2] != "0";
                dev.IsBusy = false;
                devList.Add(dev);
            }

            return devList;
        }



        public async Task<bool> ConnectPariedDevice(string addr)
        {

            // For address AA:BB the command text is #BPC "AA:BB"; the disconnect and forget
            // commands follow the same pattern with their own prefixes.
            string cmd = String.Format("#BPC \"{0}\"", addr);

            return await CommandV2.SendCommand(cmd);
        }

        public async Task<bool> DisconnectPariedDevice(string addr)
        {
            string cmd = String.Format("#BPD \"{0}\"", addr);

            return await CommandV2.SendCommand(cmd);

        }

        public async Task<bool> ForgetPairedDevice(string addr)
        {
            string cmd = String.Format("#BPF \"{0}\"", addr);

            return await CommandV2.SendCommand(cmd);
        }

        public async Task<bool> ForgetAllPairedDevices()
        {
            // With no address argument, the forget command is sent bare.
            return await CommandV2.SendCommand("#BPF");
        }


        public static event EventHandler<BluetoothPairedModel> DeviceConnectedEvent;

        public static void RaiseDeviceConnectedEvent(BluetoothPairedModel value)
        {
            // The payload is passed as both the sender and the event argument.
            DeviceConnectedEvent?.Invoke(value, value);
        }

        public static event EventHandler<String> DeviceDisconnectEvent;

        public static void RaiseDeviceDisconnectEvent(string value)
        {
            DeviceDisconnectEvent?.Invoke(value, value);
        }



        public void handelBDC_ResposneParameter(string value)
        {
            // Only the address and connected flag are filled, so FriendlyName stays null for
            // handlers.
            BluetoothPairedModel model = new BluetoothPairedModel();

            string[] sSplit = Utils.SmartSplit(value);
            if (sSplit.Length == 0) return;

            model.Address = sSplit[0];
            model.IsConnected = sSplit[1] != "0";

            RaiseDeviceConnectedEvent(model);
        }

        public void handelBDD_ResposneParameter(string value)
        {
            string[] sSplit = Utils.SmartSplit(value);
            if (sSplit.Length == 0) return;

            RaiseDeviceDisconnectEvent(sSplit[0]);
        }

    }


}
