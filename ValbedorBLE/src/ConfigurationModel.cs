using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    /// <summary>
    /// The product's configuration values. Each one is read with "?CGV key", answered by
    /// "*CGV value", and stored with "#CGV key "value"", answered by *AOK. Pickers hold indexes;
    /// the converters turn them into the product's values and back.
    /// </summary>
    public class ConfigurationModel : BaseModel
    {
        ConfigurationModel() { }

        static readonly ConfigurationModel instance = new ConfigurationModel();

        public static ConfigurationModel Instance
        {
            get
            {
                return instance;
            }
        }

        #region data Binding

        public string DeviceName { get => deviceName; set => SetProperty(ref deviceName, value, "DeviceName"); }
        /// <summary>
        /// The name as the product holds it; DeviceName follows the entry while it is typed.
        /// </summary>
        public string DeviceNameTitle { get => deviceNameTitle; set => SetProperty(ref deviceNameTitle, value, "DeviceNameTitle"); }
        public bool MHR { get => mhr; set => SetProperty(ref mhr, value, "MHR"); }
        public bool AutoUpdate { get => autoUpdate; set => SetProperty(ref autoUpdate, value, "AutoUpdate"); }
        public bool WiFi { get => wifi; set => SetProperty(ref wifi, value, "WiFi"); }
        public bool BTVolCtrl { get => btVolCtrl; set => SetProperty(ref btVolCtrl, value, "BTVolCtrl"); }
        public int VolStart { get => volStart; set => SetProperty(ref volStart, value, "VolStart"); }
        public int BTVolStart { get => btVolStart; set => SetProperty(ref btVolStart, value, "BTVolStart"); }
        public int VolMax { get => volMax; set => SetProperty(ref volMax, value, "VolMax"); }
        public int SystemAddr { get => systemAddr; set => SetProperty(ref systemAddr, value, "SystemAddr"); }
        public int ProductAddr { get => productAddr; set => SetProperty(ref productAddr, value, "ProductAddr"); }

        // Picker items, index for index the values the converters give: 27 to 99, 28 to 99, 1A to 8A.
        public List<string> StartVolumeValues { get; } = Enumerable.Range(0, 73).Select(Converters.IntToString_StartVolume).ToList();
        public List<string> MaxVolumeValues { get; } = Enumerable.Range(0, 72).Select(Converters.IntToString_MaxVolume).ToList();
        public List<string> Address { get; } = Enumerable.Range(0, 8).Select(Converters.IntToString_Addr).ToList();

        #endregion

        #region private Variables

        private string deviceName;
        private string deviceNameTitle;
        private bool mhr;
        private bool autoUpdate;
        private bool wifi;
        private bool btVolCtrl;
        private int volStart;
        private int btVolStart;
        private int volMax;
        private int systemAddr;
        private int productAddr;

        /// <summary>
        /// The name each key is shown under in the store notice.
        /// </summary>
        private static readonly Dictionary<string, string> itemNames = new Dictionary<string, string>
        {
            { "devicename", "Device Name" }, { "mhr", "MHR" }, { "volstart", "Start Volume" },
            { "btvolctrl", "Bluetooth Volume Control" }, { "btvolstart", "Bluetooth Start Volume" },
            { "volmax", "Bluetooth Volume Limit" }, { "wifi", "Wi-Fi" }, { "autoupdate", "Auto Update" },
            { "systemaddr", "System Address" }, { "productaddr", "Product Address" }, { "wizard", "Setup" },
        };

        #endregion

        #region Query commands

        /// <summary>
        /// Reads one value; null when the product gave no answer or an error.
        /// </summary>
        private static async Task<string> Config_GetItem(string key)
        {
            string result = await CommandV2.GetConfig("?CGV ", key);
            if (result == null || result == "*ERR") return null;
            string[] sSplit = Utils.SmartSplit(result);
            return sSplit.Length == 0 ? "" : sSplit[0];
        }

        /// <summary>
        /// True once the first-time setup has been completed on the product.
        /// </summary>
        public static async Task<bool> Config_GetWizard()
        {
            string value = await Config_GetItem("wizard");
            return value != null && Converters.OnOffToBool(value);
        }

        /// <summary>
        /// Everything the Configuration page shows.
        /// </summary>
        public async Task Config_GetConfig()
        {
            await Config_GetDeviceName();
            await Config_GetMHR();
            string value;
            if ((value = await Config_GetItem("volstart")) != null) VolStart = Converters.StringToInt_StartVolume(value);
            if ((value = await Config_GetItem("btvolctrl")) != null) BTVolCtrl = Converters.OnOffToBool(value);
            if ((value = await Config_GetItem("btvolstart")) != null) BTVolStart = Converters.StringToInt_StartVolume(value);
            if ((value = await Config_GetItem("volmax")) != null) VolMax = Converters.StringToInt_MaxVolume(value);
            if ((value = await Config_GetItem("wifi")) != null) WiFi = Converters.OnOffToBool(value);
        }

        public async Task Config_GetDeviceName()
        {
            string value = await Config_GetItem("devicename");
            if (value == null) return;
            DeviceName = value;
            DeviceNameTitle = value;
        }

        public async Task Config_GetMHR()
        {
            string value = await Config_GetItem("mhr");
            if (value != null) MHR = Converters.OnOffToBool(value);
        }

        public async Task Config_GetSystemProductAddress()
        {
            string value;
            if ((value = await Config_GetItem("systemaddr")) != null) SystemAddr = Converters.StringToInt_Addr(value);
            if ((value = await Config_GetItem("productaddr")) != null) ProductAddr = Converters.StringToInt_Addr(value);
        }

        public async Task Config_GetAutoUpdate()
        {
            string value = await Config_GetItem("autoupdate");
            if (value != null) AutoUpdate = Converters.OnOffToBool(value);
        }

        #endregion

        #region Command Execution

        /// <summary>
        /// Stores the current value of one key on the product.
        /// </summary>
        public async Task<ConfigurationStoreResponse> Store_ConfigItem(string key)
        {
            string value;
            switch (key)
            {
                case "devicename": value = DeviceName; break;
                case "mhr": value = Converters.BoolToOnOFF(MHR); break;
                case "volstart": value = Converters.IntToString_StartVolume(VolStart); break;
                case "btvolctrl": value = Converters.BoolToOnOFF(BTVolCtrl); break;
                case "btvolstart": value = Converters.IntToString_StartVolume(BTVolStart); break;
                case "volmax": value = Converters.IntToString_MaxVolume(VolMax); break;
                case "wifi": value = Converters.BoolToOnOFF(WiFi); break;
                case "autoupdate": value = Converters.BoolToOnOFF(AutoUpdate); break;
                case "systemaddr": value = Converters.IntToString_Addr(SystemAddr); break;
                case "productaddr": value = Converters.IntToString_Addr(ProductAddr); break;
                default: value = ""; break;
            }
            var response = new ConfigurationStoreResponse { Item = itemNames.ContainsKey(key) ? itemNames[key] : key };
            response.Successful = await CommandV2.SendCommand(string.Format("#CGV {0} \"{1}\"", key, value));
            if (response.Successful && key == "devicename") DeviceNameTitle = value;
            return response;
        }

        /// <summary>
        /// Marks the first-time setup as done, so the next connection goes straight to the main page.
        /// </summary>
        public async Task Config_WizardComplete()
        {
            await CommandV2.SendCommand("#CGV wizard \"on\"");
        }

        /// <summary>
        /// Returns the product to its factory configuration.
        /// </summary>
        public async Task FactoryReset()
        {
            await CommandV2.SendCommand("#FDR");
        }

        #endregion
    }
}
