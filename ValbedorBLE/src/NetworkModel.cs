/*
 * Keeps one shared record of a device's network settings and link states, filled by sending query
 * strings through CommandV2 and splitting each reply with Utils.SmartSplit. The query methods read
 * LAN and WAN addressing and the SSID into properties, and the handel methods keep the first field
 * of a state reply. Set_LAN and Set_WAN build commands back from those same properties, so a
 * caller can query, edit properties, then send. ScanWifi turns the access-point list into
 * AccessPointModel items, and the other methods send a single fixed or built command and return
 * CommandV2's success flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    public class NetworkModel : BaseModel
    {
        /// <summary>
        /// The one shared instance, created when the type is first used; with the constructor
        /// private, every caller reads and writes these same properties.
        /// </summary>
        static readonly NetworkModel instance = new NetworkModel();
        public static NetworkModel Instance
        {
            get { return instance; }
        }
        NetworkModel()
        {

        }
        #region Properties

        private string _WPSState;
        public string WPSState
        {
            get { return _WPSState; }
            set { SetProperty(ref _WPSState, value); }
        }

        private bool isEthernet;
        public bool IsEthernet
        {
            get { return isEthernet; }
            set { SetProperty(ref isEthernet, value); }
        }

        /// <summary>
        /// Raw first field of the last LAN link reply, such as "1" or "0".
        /// </summary>
        private string _LANState;
        public string LANState
        {
            get { return _LANState; }
            set { SetProperty(ref _LANState, value); }
        }

        private string _WANState;
        public string WANState
        {
            get { return _WANState; }
            set { SetProperty(ref _WANState, value); }
        }

        /// <summary>
        /// True when the device reports 0 (DHCP) and false for 1 (static); Set_LAN writes it back
        /// inverted to that same 0/1 code.
        /// </summary>
        private bool lan_dhcp;
        public bool LAN_dhcp
        {
            get { return lan_dhcp; }
            set { SetProperty(ref lan_dhcp, value); }
        }

        private string lan_ipaddr;
        public string LAN_ipaddr
        {
            get { return lan_ipaddr; }
            set { SetProperty(ref lan_ipaddr, value); }
        }

        private string lan_netmask;
        public string LAN_netmask
        {
            get { return lan_netmask; }
            set { SetProperty(ref lan_netmask, value); }
        }

        private string lan_gateway;
        public string LAN_gateway
        {
            get { return lan_gateway; }
            set { SetProperty(ref lan_gateway, value); }
        }

        private string lan_dns1;
        public string LAN_dns1
        {
            get { return lan_dns1; }
            set { SetProperty(ref lan_dns1, value); }
        }

        private string lan_dns2;
        public string LAN_dns2
        {
            get { return lan_dns2; }
            set { SetProperty(ref lan_dns2, value); }
        }

        private string lan_mac;
        public string LAN_mac
        {
            get { return lan_mac; }
            set { SetProperty(ref lan_mac, value); }
        }

        /// <summary>
        /// Same 0/1 mapping as LAN_dhcp, read by Query_WAN and written by Set_WAN.
        /// </summary>
        private bool wan_dhcp;
        public bool WAN_dhcp
        {
            get { return wan_dhcp; }
            set { SetProperty(ref wan_dhcp, value); }
        }

        private string wan_ipaddr;
        public string WAN_ipaddr
        {
            get { return wan_ipaddr; }
            set { SetProperty(ref wan_ipaddr, value); }
        }

        private string wan_netmask;
        public string WAN_netmask
        {
            get { return wan_netmask; }
            set { SetProperty(ref wan_netmask, value); }
        }

        private string wan_gateway;
        public string WAN_gateway
        {
            get { return wan_gateway; }
            set { SetProperty(ref wan_gateway, value); }
        }

        private string wan_dns1;
        public string WAN_dns1
        {
            get { return wan_dns1; }
            set { SetProperty(ref wan_dns1, value); }
        }

        private string wan_dns2;
        public string WAN_dns2
        {
            get { return wan_dns2; }
            set { SetProperty(ref wan_dns2, value); }
        }

        private string wan_mac;
        public string WAN_mac
        {
            get { return wan_mac; }
            set { SetProperty(ref wan_mac, value); }
        }

        /// <summary>
        /// Filled from the ?SSI reply by Query_SSID, not from the eighth ?WAN field.
        /// </summary>
        private string wan_ssid;
        public string WAN_ssid
        {
            get { return wan_ssid; }
            set { SetProperty(ref wan_ssid, value); }
        }


        #endregion

        #region Queries

        /*     network query
        WPS     1 Enabled
        BT_ADDR [BT Hex address]
        APC     0 Connecting
        WIFI    0 Disabled
        LAN     1
        WAN     1 Link
        SSI     "Valbedor"
        */
        public async Task Query_Network()
        {
               // Runs the three queries one after another. A null reply to one leaves its
               // properties as they were, and the next query still runs, but an exception from
               // parsing stops the later queries.
               await Query_LAN();
               await Query_WAN();
               await Query_SSID();
           }

           //?LAN
           //<value_1>, <value_2>, ..., <value_7>
           //<value_1>  0: DHCP   / 1: Static
           //<value_2>  LAN IP address
           //<value_3>  LAN IP address subnet mask
           //<value_4>  LAN IP address default gateway
           //<value_5>  LAN DNS #1 (Primary DNS)
           //<value_6>  LAN DNS #2 (Secondary DNS)
           //<value_7>  LAN MAC address
           //ex. ?LAN
           //1, "192.168.0.254", "255.255.255.0", "192.168.0.1", "192.168.0.1", "192.168.0.1", "00:04:5E:31:4D:68"
           //
           public async Task Query_LAN()
        {
               // On a null reply, returns without touching the LAN properties.
               string result = await CommandV2.GetQuery("?LAN");
               if (result == null)
                   return;

               string[] sSplit = Utils.SmartSplit(result);
               // An empty split also leaves the values alone. Any non-empty reply must have seven
               // fields, because indexes 0 to 6 are read with no length check, and field 0 must
               // parse as an integer.
               if (sSplit.Length == 0) return;

               // In the example reply, field 0 is 1, which gives false (static); 0 would give
               // true.
               LAN_dhcp = int.Parse(sSplit[0]) == 0;
               LAN_ipaddr = sSplit[1];
               LAN_netmask = sSplit[2];
               LAN_gateway = sSplit[3];
               LAN_dns1 = sSplit[4];
               LAN_dns2 = sSplit[5];
               LAN_mac = sSplit[6];
           }


        /*
         * WAN > GET pass
             * <value_1>, <value_2>, ..., <value_7>, <value_8>
             * <value_1>  0: DHCP   / 1: Static
             * <value_2>  WAN IP address
             * <value_3>  WAN IP address subnet mask
             * <value_4>  WAN IP address default gateway
             * <value_5>  WAN DNS #1 (Primary DNS)
             * <value_6>  WAN DNS #2 (Secondary DNS)
             * <value_7>  WAN MAC address
             * <value_8>  SSID
             * ex. ?WAN
             * 1, "10.10.10.58", "255.255.255.0", "10.10.10.1", "10.10.10.1", "10.10.10.1", "00:04:5E:31:4D:62", "Valbedor00SIM"
        */
        public async Task Query_WAN()
        {
               string result = await CommandV2.GetQuery("?WAN");
               if (result == null)
                   return;

               string[] sSplit = Utils.SmartSplit(result);
               if (sSplit.Length == 0) return;

               // Reads the first seven fields just as Query_LAN does; an eighth field, if present,
               // is ignored here.
               WAN_dhcp = int.Parse(sSplit[0]) == 0;
               WAN_ipaddr = sSplit[1];
               WAN_netmask = sSplit[2];
               WAN_gateway = sSplit[3];
               WAN_dns1 = sSplit[4];
               WAN_dns2 = sSplit[5];
               WAN_mac = sSplit[6];
        }

        public async Task Query_SSID()
        {
            string result = await CommandV2.GetQuery("?SSI");
            if (result == null)
                return;

            string[] sSplit = Utils.SmartSplit(result);
            if (sSplit.Length == 0) return;

            // Only the first field becomes WAN_ssid, in whatever form SmartSplit returns it.
            WAN_ssid = sSplit[0];
        }

        #endregion

        #region Handle Response Functions

        /*     network query
WPS     1 Enabled
BT_ADDR [BT Hex address]
APC     0 Connecting
WIFI    0 Disabled
LAN     1
WAN     1 Link
SSI     "Valbedor"
*/

        public void handelWPS_ResposneParameter(string value)
        {
            // Each state handler keeps just the first field of its reply as a string and ignores
            // an empty split, so the previous state stays.
            string[] sSplit = Utils.SmartSplit(value);
            if (sSplit.Length == 0) return;
            WPSState = sSplit[0];
        }

        //LAN LINK state can be 1,0,
        public void handelLAN_ResposneParameter(string value)
        {
            string[] sSplit = Utils.SmartSplit(value);
            if (sSplit.Length == 0) return;
            LANState = sSplit[0];
        }


        public void handelWAN_ResposneParameter(string value)
        {
            string[] sSplit = Utils.SmartSplit(value);
            if (sSplit.Length == 0) return;
            WANState = sSplit[0];
        }

        #endregion

        /// <summary>
        /// Each line of the ?APL data is one access point with at least three fields: name, a
        /// numeric quality and a security string.
        /// </summary>
        public async Task<List<AccessPointModel>> ScanWifi()
        {
            List<string> lines = await CommandV2.GetData("?APL");

            List<AccessPointModel> accessPoints = new List<AccessPointModel>();
            foreach (string line in lines)
            {
                AccessPointModel ap = new AccessPointModel();

                string[] sSplit = Utils.SmartSplit(line);
                // An empty line ends the scan at once and returns the points found so far, without
                // the extra entry added at the end.
                if (sSplit.Length == 0) return accessPoints;

                ap.Ssid = sSplit[0];
                int quality = int.Parse(sSplit[1]);
                // Quality is reduced to four steps: below 25 gives 25, 25 to 49 gives 50, 50 to 74
                // gives 75, and anything higher gives 100. A reading of 60, for example, becomes
                // 75.
                if (quality < 25)
                {
                    ap.Quality = 25;
                }
                else if (quality >= 22 && quality < 50)
                {
                    ap.Quality = 50;
                }
                else if (quality >= 50 && quality < 75)
                {
                    ap.Quality = 75;
                }
                else
                {
                    ap.Quality = 100;
                }
                ap.Security = sSplit[2];
                accessPoints.Add(ap);
            }

            // After all scanned points, one more entry is appended with an empty SSID, OPEN
            // security and IsOther set.
            accessPoints.Add(new AccessPointModel() { Ssid = "", Security = "OPEN", SecurityInt = 0, IsOther = true });
            return accessPoints;
        }

        public async Task<bool> Set_LAN()
        {
            string cmd = string.Format("#LIP {0} \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\"",
                Convert.ToInt32(!LAN_dhcp), LAN_ipaddr, LAN_netmask, LAN_gateway, LAN_dns1, LAN_dns2, LAN_mac);

            return await CommandV2.SendCommand(cmd);

        }

        public async Task<bool> Set_WAN()
        {
            // Same layout as Set_LAN, sent as #WIP and built from the WAN properties.
            string cmd = string.Format("#WIP {0} \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\"",
                Convert.ToInt32(!WAN_dhcp), WAN_ipaddr, WAN_netmask, WAN_gateway, WAN_dns1, WAN_dns2, WAN_mac);

            return await CommandV2.SendCommand(cmd);
        }

        public async Task<bool> ConnectToAccessPoint(AccessPointModel ap)
        {
            // SSID and passphrase are quoted and the security value goes bare between them. For
            // example, an OPEN network named Home with a null Passphrase gives #APC "Home" OPEN
            // "".
            string cmd = string.Format("#APC \"{0}\" {1} \"{2}\"",
                ap.Ssid, ap.Security, ap.Passphrase);

            return await CommandV2.SendCommand(cmd);

        }


        public async Task<bool> ForgetAccessPoint()
        {
            // This and the two methods below send fixed commands with no arguments and return
            // CommandV2's result as is.
            return await CommandV2.SendCommand("#APF");
        }

        public async Task<bool> EnableWPS()
        {
            return await CommandV2.SendCommand("#WPS");
        }

        public async Task<bool> EnableAccessPointMode()
        {
            return await CommandV2.SendCommand("#P2P");
        }
    }
}
