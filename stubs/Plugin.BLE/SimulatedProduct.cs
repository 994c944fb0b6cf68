// Stand-in for the product itself (a device, not rebuilt): it advertises the discovery service,
// offers the data service with its one characteristic, takes each written line as a command and
// answers by notification, every answer computed from its own state and from what was written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public class SimulatedProduct : IDevice
    {
        public static readonly Guid DiscoveryService = Guid.Parse("bc2f4cc6-aaef-4351-9034-d66268656c75");
        public static readonly Guid DataService = Guid.Parse("bc2f4cc6-aaef-4351-9034-d66268e328f0");
        public static readonly Guid DataCharacteristic = Guid.Parse("06d1e5e7-79ad-4a71-8faa-373789f7d93c");

        private readonly ProductService service;
        private readonly ProductCharacteristic characteristic;
        private readonly StringBuilder written = new StringBuilder();
        private Task notifying = Task.CompletedTask;
        private int mtu = 20;
        /// <summary>When the restart after a factory restore is over, until a link has been told.</summary>
        private DateTime? restartEnds;
        private int links;

        public SimulatedProduct()
        {
            characteristic = new ProductCharacteristic(this);
            service = new ProductService(characteristic);
            FactoryReset();
        }

        #region What a test or the host changes

        /// <summary>Advertising and in reach of the phone's scan.</summary>
        public bool InRange { get; set; } = true;
        /// <summary>Accepts connections; when false every connect attempt fails.</summary>
        public bool Connectable { get; set; } = true;
        /// <summary>Answers what is written; when false it stays silent, as a product gone out of reach.</summary>
        public bool Answering { get; set; } = true;
        /// <summary>Firmware the update server offers, or null when the product's is the latest.</summary>
        public string MainUpdate { get; set; }
        public string NetUpdate { get; set; }
        /// <summary>How installing firmware ends: "ok", or "timeout" when the download stalls.</summary>
        public string UpdateResult { get; set; } = "ok";
        /// <summary>Every command line the product was sent, oldest first.</summary>
        public List<string> Received { get; } = new List<string>();

        #endregion

        #region State

        public bool Connected { get; private set; }
        public string Serial { get; set; } = "VB1000457";
        public string ProductName { get; set; } = "Valbedor";
        public string MainVersion { get; set; }
        public string NetVersion { get; set; }
        public string BtVersion { get; set; } = "2.1";
        public bool Standby { get; set; }
        public bool Mute { get; set; }
        public int Volume { get; set; }
        public int Source { get; set; }
        /// <summary>Twelve source slots: input, legend, control type, address.</summary>
        public string[][] Sources { get; private set; }
        public Dictionary<string, string> Config { get; private set; }
        public NetworkInterface Lan { get; private set; }
        public NetworkInterface Wan { get; private set; }
        public string Ssid { get; set; }
        /// <summary>Networks in reach: ssid, signal quality, security, passphrase.</summary>
        public List<string[]> AccessPoints { get; } = new List<string[]>
        {
            new[] { "HomeNet", "80", "WPA2", "correct horse" },
            new[] { "Cafe", "40", "OPEN", "" },
            new[] { "Upstairs", "15", "WPA/WPA2", "battery staple" },
        };
        /// <summary>Paired Bluetooth devices: address, name, connected "1"/"0".</summary>
        public List<string[]> Paired { get; private set; }

        public class NetworkInterface
        {
            public bool Static;
            public string Ip = "0.0.0.0", Mask = "0.0.0.0", Gateway = "0.0.0.0", Dns1 = "0.0.0.0", Dns2 = "0.0.0.0", Mac;
        }

        /// <summary>
        /// The state the product leaves the factory with.
        /// </summary>
        public void FactoryReset()
        {
            MainVersion = "1.4.2";
            NetVersion = "3.0.5";
            Standby = false;
            Mute = false;
            Volume = 30;
            Source = 0;
            string[] legends = { "CD", "Radio", "Net", "TV", "Tape", "Sat", "Disc", "Cable", "DVD", "PVR", "USB", "Bluetooth" };
            string[] inputs = { "LV", "NW", "NW", "OT", "LV", "SL", "OT", "SL", "OT", "SL", "NW", "BT" };
            Sources = Enumerable.Range(0, 12).Select(i => new[] { inputs[i], legends[i], "NC", "1A" }).ToArray();
            Config = new Dictionary<string, string>
            {
                ["devicename"] = "Valbedor", ["mhr"] = "off", ["volstart"] = "30", ["btvolctrl"] = "off",
                ["btvolstart"] = "35", ["volmax"] = "99", ["wifi"] = "on", ["autoupdate"] = "on",
                ["systemaddr"] = "1A", ["productaddr"] = "1A", ["wizard"] = "off",
            };
            Lan = new NetworkInterface { Ip = "192.168.1.23", Mask = "255.255.255.0", Gateway = "192.168.1.1", Dns1 = "192.168.1.1", Mac = "00:1B:2C:00:04:57" };
            Wan = new NetworkInterface { Mac = "00:1B:2C:00:04:58" };
            Ssid = "";
            Paired = new List<string[]>
            {
                new[] { "F0:99:B6:12:34:56", "Phone", "1" },
                new[] { "8C:85:90:AB:CD:EF", "Tablet", "0" },
            };
        }

        #endregion

        #region IDevice

        public Guid Id { get; } = Guid.Parse("00000000-0000-0000-0000-1b2c00000457");
        public string Name => Config["devicename"];
        /// <summary>
        /// The package gives the platform's own device object here, but this stub gives the product
        /// itself.
        /// </summary>
        public object NativeDevice => this;
        public IList<AdvertisementRecord> AdvertisementRecords { get; } = new List<AdvertisementRecord> { new AdvertisementRecord(DiscoveryService) };
        public Task<IList<IService>> GetServicesAsync() => Task.FromResult<IList<IService>>(new List<IService> { service });
        public Task<IService> GetServiceAsync(Guid id) => Task.FromResult<IService>(id == DataService ? service : null);

        /// <summary>
        /// A real link negotiates the MTU with the device and may grant less than asked. This stub
        /// grants any request as it stands, and that value becomes the size of each notification
        /// packet in Notify.
        /// </summary>
        public Task<int> RequestMtuAsync(int requestValue)
        {
            mtu = requestValue;
            return Task.FromResult(mtu);
        }

        #endregion

        internal void Connect()
        {
            if (!Connectable || !InRange)
            {
                throw new DeviceConnectionException(Id, Name, "The product did not accept the connection");
            }
            Connected = true;
            int link = ++links;
            if (restartEnds != null)
            {
                // The first link after a factory restore: the product says it is ready once its
                // restart, 15 s from the restore, is over, if that link still holds.
                var wait = restartEnds.Value - DateTime.Now;
                restartEnds = null;
                Task.Delay((int)Math.Max(0, wait.TotalMilliseconds)).ContinueWith(_ =>
                {
                    if (links == link && Connected)
                        Notify("!RDY");
                });
            }
        }

        internal void Disconnect()
        {
            Connected = false;
            written.Clear();
        }

        /// <summary>
        /// Bytes written to the characteristic; every LF ends a command line.
        /// </summary>
        internal void Write(byte[] data)
        {
            if (!Connected)
            {
                throw new DeviceConnectionException(Id, Name, "Not connected");
            }
            written.Append(Encoding.UTF8.GetString(data));
            string text = written.ToString();
            int end;
            while ((end = text.IndexOf('\n')) >= 0)
            {
                string line = text.Substring(0, end).TrimEnd('\r');
                text = text.Substring(end + 1);
                lock (Received)
                {
                    Received.Add(line);
                }
                if (Answering)
                {
                    Handle(line);
                }
            }
            written.Clear().Append(text);
        }

        /// <summary>
        /// Sends lines by notification, in order, each ending in LF and cut into packets of the MTU.
        /// </summary>
        public void Notify(params string[] lines)
        {
            lock (written)
            {
                notifying = notifying.ContinueWith(_ =>
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(string.Concat(lines.Select(l => l + "\n")));
                    for (int i = 0; i < bytes.Length && Connected; i += mtu)
                    {
                        // A real notification carries at most the MTU less three header bytes.
                        // This stub sends packets of the full MTU, so with the default 20 a
                        // 45-byte answer arrives as 20, 20 and 5 bytes.
                        characteristic.Receive(bytes.Skip(i).Take(mtu).ToArray());
                    }
                }, TaskScheduler.Default);
            }
        }

        private void NotifyLater(int milliseconds, params string[] lines)
        {
            Task.Delay(milliseconds).ContinueWith(_ => Notify(lines));
        }

        private static string Quote(string value) => "\"" + value + "\"";
        private static string Flag(bool value) => value ? "1" : "0";
        private string Status() => $"{Source} {Quote(Sources[Source][1])} {Sources[Source][0]} {Flag(Mute)} {Volume}";
        private string Interface(NetworkInterface n) => $"{Flag(n.Static)} {Quote(n.Ip)} {Quote(n.Mask)} {Quote(n.Gateway)} {Quote(n.Dns1)} {Quote(n.Dns2)} {Quote(n.Mac)}";

        /// <summary>
        /// One command: a 4-character tag, then its fields, separated by spaces, with "..." around a
        /// field that may hold spaces.
        /// </summary>
        private void Handle(string line)
        {
            string tag = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line;
            string[] args = Regex.Matches(line.Length > 4 ? line.Substring(4) : "", "\"([^\"]*)\"|(\\S+)")
                .Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            string arg = args.FirstOrDefault();
            const string Ok = "*AOK", Error = "*ERR";
            int slot;

            switch (tag)
            {
                case "#PNG":
                    Notify(Ok);
                    break;
                case "?PID":
                    Notify(arg == "bt" ? $"*PID {BtVersion}"
                        : arg == "net" ? $"*PID {Serial} {ProductName} {NetVersion}"
                        : $"*PID {Serial} {ProductName} {MainVersion}");
                    break;
                case "?PGS":
                    Notify($"*PGS {Flag(Standby)} {Status()}");
                    break;
                case "#MSR":
                    Control(arg);
                    break;
                case "#SRC":
                    if (int.TryParse(arg, out slot) && slot >= 0 && slot < 12)
                    {
                        Source = slot;
                        Standby = false;
                        Notify(Ok, "!SRC " + Status());
                    }
                    else
                    {
                        Notify(Error);
                    }
                    break;
                case "#SAI":
                    slot = Array.FindIndex(Sources, s => s[0] == arg);
                    if (slot < 0)
                    {
                        Notify(Error);
                        break;
                    }
                    Source = slot;
                    Standby = false;
                    Notify(Ok, "!SRC " + Status());
                    break;
                case "?FUA":
                    string main = MainUpdate ?? "latest", net = NetUpdate ?? "latest";
                    Notify(arg == "0" ? "*FUA " + main : arg == "1" ? "*FUA " + net : $"*FUA {main} {net}");
                    break;
                case "#FUP":
                    Update(arg);
                    break;
                case "?LAN":
                    Notify("*LAN " + Interface(Lan));
                    break;
                case "?WAN":
                    Notify("*WAN " + Interface(Wan) + " " + Quote(Ssid));
                    break;
                case "?SSI":
                    Notify("*SSI " + Quote(Ssid));
                    break;
                case "?APL":
                    Notify(new[] { "*DAF" }.Concat(AccessPoints.Select(a => $"{Quote(a[0])} {a[1]} {a[2]}")).Concat(new[] { "*DAS" }).ToArray());
                    break;
                case "#APC":
                    JoinWiFi(args);
                    break;
                case "#APF":
                    Notify(Ok);
                    LeaveWiFi();
                    break;
                case "#WPS":
                    if (Config["wifi"] != "on")
                    {
                        Notify(Error);
                        break;
                    }
                    // Wi-Fi leaves its network for the WPS exchange, which ends 15 s later.
                    Notify(Ok);
                    LeaveWiFi();
                    Notify("!WPS start");
                    Task.Delay(15000).ContinueWith(_ =>
                    {
                        Ssid = AccessPoints[0][0];
                        Wan.Ip = Wan.Static ? Wan.Ip : "192.168.1.24";
                        Notify("!WPS end", "!BOT");
                        NotifyLater(500, "!RDY", "!WAN connected");
                    });
                    break;
                case "#P2P":
                    Notify(Ok);
                    break;
                case "#LIP":
                case "#WIP":
                    if (args.Length < 6)
                    {
                        Notify(Error);
                        break;
                    }
                    var n = tag == "#LIP" ? Lan : Wan;
                    n.Static = arg == "1";
                    if (n.Static)
                    {
                        n.Ip = args[1]; n.Mask = args[2]; n.Gateway = args[3]; n.Dns1 = args[4]; n.Dns2 = args[5];
                    }
                    Notify(Ok);
                    break;
                case "?BPL":
                    Notify(new[] { "*DAF" }.Concat(Paired.Select(p => $"{Quote(p[0])} {Quote(p[1])} {p[2]}")).Concat(new[] { "*DAS" }).ToArray());
                    break;
                case "#BPC":
                    var device = Paired.FirstOrDefault(p => p[0] == arg);
                    if (device == null)
                    {
                        Notify(Ok, "!BDC \"\" 0");
                        break;
                    }
                    Paired.ForEach(p => p[2] = p == device ? "1" : "0");
                    Notify(Ok, $"!BDC {Quote(arg)} 1");
                    break;
                case "#BPD":
                    Paired.Where(p => p[0] == arg).ToList().ForEach(p => p[2] = "0");
                    Notify(Ok, "!BDD " + Quote(arg));
                    break;
                case "#BPF":
                    Paired.RemoveAll(p => arg == null || p[0] == arg);
                    Notify(Ok);
                    break;
                case "?CGS":
                    Notify(new[] { "*DAF" }.Concat(Sources.Select((s, i) => $"{i} {s[0]} {Quote(s[1])} {s[2]} {s[3]}")).Concat(new[] { "*DAS" }).ToArray());
                    break;
                case "#CSS":
                    if (args.Length < 5 || !int.TryParse(arg, out slot) || slot < 0 || slot > 11)
                    {
                        Notify(Error);
                        break;
                    }
                    Sources[slot] = args.Skip(1).Take(4).ToArray();
                    Notify(Ok);
                    break;
                case "?CGV":
                    Notify(arg != null && Config.ContainsKey(arg) ? "*CGV " + Quote(Config[arg]) : Error);
                    break;
                case "#CGV":
                    if (args.Length < 2 || !Config.ContainsKey(arg))
                    {
                        Notify(Error);
                        break;
                    }
                    Config[arg] = args[1];
                    Notify(Ok);
                    break;
                case "#FDR":
                    FactoryReset();
                    Notify(Ok);
                    restartEnds = DateTime.Now.AddSeconds(15);
                    break;
                default:
                    Notify(Error);
                    break;
            }
        }

        /// <summary>
        /// The front-panel keys: mute, volume down and up, standby, display.
        /// </summary>
        private void Control(string key)
        {
            switch (key)
            {
                case "MU":
                    Mute = !Mute;
                    break;
                case "VM":
                    Volume = Math.Max(0, Volume - 1);
                    break;
                case "VP":
                    Volume = Math.Min(99, Volume + 1);
                    break;
                case "SB":
                    Standby = !Standby;
                    Notify("*AOK", Standby ? "!OFF" : "!SRC " + Status());
                    return;
                case "DI":
                    Notify("*AOK");
                    return;
                default:
                    Notify("*ERR");
                    return;
            }
            Notify("*AOK", $"!VMU {Flag(Mute)} {Volume}");
        }

        /// <summary>
        /// Wi-Fi leaves the network it is on, if any, and says so.
        /// </summary>
        private void LeaveWiFi()
        {
            if (Ssid == "")
                return;
            Ssid = "";
            Wan.Ip = Wan.Static ? Wan.Ip : "0.0.0.0";
            Notify("!WAN disconnected");
        }

        /// <summary>
        /// #APC "ssid" security "passphrase": joins a network in reach when the security and
        /// passphrase match, and reports the outcome by !WAN.
        /// </summary>
        private void JoinWiFi(string[] args)
        {
            if (args.Length < 2 || Config["wifi"] != "on")
            {
                Notify("*ERR");
                return;
            }
            var ap = AccessPoints.FirstOrDefault(a => a[0] == args[0]);
            bool joined = ap != null && ap[2] == args[1] && (ap[2] == "OPEN" || (args.Length > 2 && args[2] == ap[3]));
            Notify("*AOK");
            LeaveWiFi();
            if (joined)
            {
                Ssid = ap[0];
                Wan.Ip = Wan.Static ? Wan.Ip : "192.168.1.24";
                Wan.Mask = "255.255.255.0";
                Wan.Gateway = Wan.Dns1 = "192.168.1.1";
            }
            // Joining and getting an address take the product a couple of seconds.
            NotifyLater(2000, joined ? "!WAN connected" : "!WAN failed");
        }

        /// <summary>
        /// #FUP [0|1]: installs the offered main and network firmware, reporting start, progress
        /// and end of each, then restarts (!BYE).
        /// </summary>
        private void Update(string part)
        {
            var parts = new List<string[]>();
            if (part != "1" && MainUpdate != null) parts.Add(new[] { "main", MainUpdate });
            if (part != "0" && NetUpdate != null) parts.Add(new[] { "net", NetUpdate });
            if (parts.Count == 0)
            {
                Notify("*ERR");
                return;
            }
            Notify("*AOK");
            Task.Run(async () =>
            {
                foreach (var p in parts)
                {
                    Notify($"!FUS {p[0]} {p[1]}");
                    for (int percent = 0; percent <= 100; percent += 25)
                    {
                        await Task.Delay(200);
                        Notify($"!FUP {p[0]} {percent}");
                    }
                    if (UpdateResult != "ok")
                    {
                        Notify($"!FUE {p[0]} {UpdateResult}");
                        return;
                    }
                    if (p[0] == "main") { MainVersion = p[1]; MainUpdate = null; }
                    else { NetVersion = p[1]; NetUpdate = null; }
                    Notify($"!FUE {p[0]} ok");
                }
                await Task.Delay(200);
                Notify("!BYE");
            });
        }

        private class ProductService : IService
        {
            private readonly ICharacteristic characteristic;
            public ProductService(ICharacteristic characteristic) { this.characteristic = characteristic; }
            public Guid Id => DataService;
            public Task<IList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult<IList<ICharacteristic>>(new List<ICharacteristic> { characteristic });
            public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult(id == DataCharacteristic ? characteristic : null);
        }

        private class ProductCharacteristic : ICharacteristic
        {
            private readonly SimulatedProduct product;
            public ProductCharacteristic(SimulatedProduct product) { this.product = product; }
            public Guid Id => DataCharacteristic;
            public byte[] Value { get; private set; }
            public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
            /// <summary>
            /// In the package this turns on notifications at the device. Here it does nothing, and
            /// ValueUpdated fires for every answer whether or not it was called.
            /// </summary>
            public Task StartUpdatesAsync() => Task.CompletedTask;

            public Task<bool> WriteAsync(byte[] data)
            {
                // A real write waits for the device's reply. Here the product takes the bytes and
                // handles any command lines they complete before this returns true, and it throws
                // if the link is down.
                product.Write(data);
                return Task.FromResult(true);
            }

            internal void Receive(byte[] packet)
            {
                Value = packet;
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }
    }
}
