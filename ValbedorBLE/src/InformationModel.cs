/*
 * Singleton exposing device identity and version strings for data binding. Query_DeviceInformation
 * fills the serial, product and version fields from three PID queries in turn, and Query_PID
 * repeats only the first of them. The network address, MAC, SSID and secondary serial properties
 * change only through their setters.
 */
using System;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
	public class InformationModel : BaseModel
	{
		InformationModel() { }

		static readonly InformationModel instance = new InformationModel();

		public static InformationModel Instance
		{
			get    
			{
				return instance;
			}
		}

		#region data Binding

		public string Serial { get => serial; set => SetProperty(ref serial, value, "Serial"); }
		public string Serial_Net { get => serial_Net; set => SetProperty(ref serial_Net, value, "Serial_Net"); }
		public string Serial_BT { get => serial_BT; set => SetProperty(ref serial_BT, value, "Serial_BT"); }
		public string Version { get => version; set => SetProperty(ref version, value, "Version"); }
		public string Version_Net { get => version_Net; set => SetProperty(ref version_Net, value, "Version_Net"); }
		public string Version_BT { get => version_BT; set => SetProperty(ref version_BT, value, "Version_BT"); }
		public string Product { get => product; set => SetProperty(ref product, value, "Product"); }
		public string LAN_IPAddr { get => lan_IPAddr; set => SetProperty(ref lan_IPAddr, value, "LAN_IPAddr"); }
		public string LAN_MAC { get => lan_MAC; set => SetProperty(ref lan_MAC, value, "LAN_MAC"); }
		public string WAN_IPAddr { get => wan_IPAddr; set => SetProperty(ref wan_IPAddr, value, "WAN_IPAddr"); }
		public string WAN_MAC { get => wan_MAC; set => SetProperty(ref wan_MAC, value, "WAN_MAC"); }
		public string WAN_SSID { get => wan_SSID; set => SetProperty(ref wan_SSID, value, "WAN_SSID"); }

		#endregion

		#region private Variables

		private string serial;
		private string serial_Net;
		private string serial_BT;
		private string version;
		private string version_Net;
		private string version_BT;
		private string product;
		private string lan_IPAddr;
		private string lan_MAC;
		private string wan_IPAddr;
		private string wan_MAC;
		private string wan_SSID;
		#endregion


		public async Task Query_DeviceInformation()
		{
			

			// The order matters: a null or empty result returns at once, so a failure on ?PID
			// leaves both later queries unsent, while values already set are kept.
			string[] queries = new string[] { "?PID", "?PID bt", "?PID net" };

			foreach (string q in queries)
			{
				string result = await CommandV2.GetQuery(q);
				if (result == null) return;

				string[] sSplit = Utils.SmartSplit(result);
				if (sSplit.Length == 0) return;

				switch (q)
				{
					// Fields 0 to 2 hold the serial, product and main version.
					case "?PID":
						Serial = sSplit[0];
						Product = sSplit[1];
						Version = sSplit[2];
						break;

					// Only the third field of the net reply is used, as the network version.
					case "?PID net":
						Version_Net = sSplit[2];
						break;

					// The version in the bt reply is its first field.
					case "?PID bt":
						Version_BT = sSplit[0];
						break;
				}
			}


		}


        /// <summary>
        /// Parses the same way as the ?PID case above, without the two extra queries; a null or
        /// empty reply leaves every property unchanged.
        /// </summary>
        public async Task Query_PID()
        {

            string result = await CommandV2.GetQuery("?PID");
            if (result == null) return;

            string[] sSplit = Utils.SmartSplit(result);
            if (sSplit.Length == 0) return;

            Serial = sSplit[0];
            Product = sSplit[1];
            Version = sSplit[2];
        }
    }

}
