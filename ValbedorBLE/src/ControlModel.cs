/*
 * Singleton view model holding the device's control state: standby, source, legend, input, mute,
 * volume label, volume fraction and progress colour. Query_ProductStatus fills it from a ?PGS
 * query, and the OFF, VMU and SRC handlers update it as the device reports changes. A shared
 * static timer briefly shows "Mute <level>" while muted, and each handler that leaves that display
 * stops the timer. Commands are sent as text with a fixed prefix.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor.BLE
{
    public class ControlModel : BaseModel

    {
        static readonly ControlModel instance = new ControlModel();
        /// <summary>
        /// Static, and created by the first VMU notification that needs it; the other handlers
        /// null-check it before stopping it.
        /// </summary>
        private static Timer TempDisplayTimeOut;

        ControlModel() { }

        public static ControlModel Instance { get { return instance; } }

        /// <summary>
        /// Progress colours for the standby, active and muted states.
        /// </summary>
        private Color ProgressStandby = Color.FromHex("95000000");
        private Color ProgressActive = Color.FromHex("7422EA");
        private Color ProgressMute = Color.FromHex("EA224D");

        #region Private Data
        private bool _Standby = false;
        private int _Source = 0;
        private string _Legend = " ";
        private string _Input = "";
        private bool _Mute = false;
        /// <summary>
        /// Volume is a display label rather than only a number: it can be ".", "Mute", "Mute " or
        /// "Mute " followed by a level.
        /// </summary>
        private string _Volume = "50";
        private double _VolumeProgress = 1.0;

        private Color progressColour = Color.FromHex("95000000");

        #endregion

        #region Observables

        public bool Standby { get => _Standby; set => SetProperty(ref _Standby, value, "Standby"); }
        public int Source { get => _Source; set => SetProperty(ref _Source, value, "Source"); }
        public string Legend { get => _Legend; set => SetProperty(ref _Legend, value, "Legend"); }
        public string Input { get => _Input; set => SetProperty(ref _Input, value, "Input"); }
        public bool Mute { get => _Mute; set => SetProperty(ref _Mute, value, "Mute"); }
        public string Volume { get => _Volume; set => SetProperty(ref _Volume, value, "Volume"); }
        public double VolumeProgress { get => _VolumeProgress; set => SetProperty(ref _VolumeProgress, value, "VolumeProgress"); }
        public Color ProgressColour { get => progressColour; set => SetProperty(ref progressColour, value, "ProgressColour"); }

        #endregion

        #region Source List

        public class SourceItemModel
        {
            public string Number { get; set; }
            public string Legend { get; set; }
        }


        /// <summary>
        /// Source numbers 0 to 11 with their default legends, exposed through SourceList; here the
        /// numbers are strings, while Source is an int.
        /// </summary>
        List<SourceItemModel> sourceList = new List<SourceItemModel>() {
            new SourceItemModel() { Number = "0", Legend = "CD" },
            new SourceItemModel() { Number = "1", Legend = "Radio" },
            new SourceItemModel() { Number = "2", Legend = "Net" },
            new SourceItemModel() { Number = "3", Legend = "TV" },
            new SourceItemModel() { Number = "4", Legend = "Tape" },
            new SourceItemModel() { Number = "5", Legend = "Sat" },
            new SourceItemModel() { Number = "6", Legend = "Disc" },
            new SourceItemModel() { Number = "7", Legend = "Cable" },
            new SourceItemModel() { Number = "8", Legend = "DVD" },
            new SourceItemModel() { Number = "9", Legend = "PVR" },
            new SourceItemModel() { Number = "10", Legend = "USB" },
            new SourceItemModel() { Number = "11", Legend = "Game" },
        };

        public List<SourceItemModel> SourceList => sourceList;
        #endregion
        #region Command Execution

        /// <summary>
        /// For cmd "1" the text sent is "#MSR 1"; the next two methods use the same
        /// prefix-plus-space pattern.
        /// </summary>
        public async Task<bool> SendMSRCommand(string cmd)
        {
            return await CommandV2.SendCommand("#MSR " + cmd);
        }

        public async Task<bool> SelectSourceCommand(string cmd)
        {
            return await CommandV2.SendCommand("#SRC " + cmd);
        }

        public async Task<bool> SelectAudioInputCommand(string cmd)
        {
            return await CommandV2.SendCommand("#SAI " + cmd);
        }
        #endregion

        #region Query commands
        public async Task Query_ProductStatus()
        {
            string result = await CommandV2.GetQuery("?PGS");
            if (result == null) return;

            // The fields arrive in this order: standby flag, source number, legend, input, mute
            // flag, volume level.
            string[] sSplit = Utils.SmartSplit(result);
            if (sSplit.Length == 0) return;

            Standby = sSplit[0] == "1";
            Source = Convert.ToInt16(sSplit[1]);
            Legend = sSplit[2];
            Input = sSplit[3];
            Mute = sSplit[4] == "1";


            // Standby takes precedence over mute for the label and colour. The trailing space in
            // "Mute " still lets the label start with Mute in handelVMU_Notification.
            if (Standby)
            {
                Volume = ".";
                ProgressColour = ProgressStandby;
            }
            else
            {
                if (Mute)
                {
                    Volume = "Mute ";
                    ProgressColour = ProgressMute;
                }
                else
                {
                    Volume = sSplit[5];
                    ProgressColour = ProgressActive;
                }
            }
            // The progress fraction follows the reported level in every state, including standby
            // and mute.
            VolumeProgress = GetVolumeProgress(sSplit[5]);
        }

        #endregion

        #region Response Handler

        public void handelOFF_Notification()
        {
            // Stops any pending temporary mute display before switching to the standby display.
            if (TempDisplayTimeOut != null) TempDisplayTimeOut.Stop();

            Standby = true;
            Legend = " ";
            Mute = false;
            Volume = ".";
            ProgressColour = ProgressStandby;
        }


        public void handelVMU_Notification(string response)
        {

            // The fields are the mute flag, then the volume level.
            string[] sSplit = Utils.SmartSplit(response);
            if (sSplit.Length == 0) return;

            if (!Standby) // Only set value if not in standby
            {
                Mute = sSplit[0] == "1";

                // When a Mute label is already showing and the device is still muted, a level of
                // 40 shows "Mute 40". It then starts or restarts the three-second timer, whose
                // callback ShowMute returns the label to plain Mute.
                if (Volume.StartsWith("Mute", StringComparison.Ordinal) & Mute)
                {
                    Volume = "Mute " + sSplit[1];

                    if (TempDisplayTimeOut == null)
                    {
                        TempDisplayTimeOut = new Timer(TimeSpan.FromSeconds(3), ShowMute);
                        TempDisplayTimeOut.Start();
                    }
                    else
                    {
                        TempDisplayTimeOut.Restart();
                    }

                }
                else if (Mute & Volume != "Mute" )
                {
                    // This branch is reached only when muting while a numeric level is shown,
                    // because any label starting with Mute took the branch above.
                    if (TempDisplayTimeOut != null) TempDisplayTimeOut.Stop();

                    Volume = "Mute";
                    ProgressColour = ProgressMute;
                }
                else
                {
                    // When unmuted, the numeric level returns with the active colour.
                    if (TempDisplayTimeOut != null) TempDisplayTimeOut.Stop();

                    Volume = sSplit[1];
                    ProgressColour = ProgressActive;
                }
            }

            // This runs even in standby, so the progress fraction keeps following the level.
            VolumeProgress = GetVolumeProgress(sSplit[1]);
        }

        private void ShowMute()
        {
            Volume = "Mute";
        }

        public void handelSRC_Notification(string response)
        {
            // The timer stops before parsing, so even an empty response ends any temporary mute
            // display.
            if (TempDisplayTimeOut != null) TempDisplayTimeOut.Stop();

            string[] sSplit = Utils.SmartSplit(response);
            if (sSplit.Length == 0) return;


            // A source notification clears standby and refreshes every field, read as source,
            // legend, input, mute flag and level.
            Standby = false;
            Source = Convert.ToInt16(sSplit[0]);
            Legend = sSplit[1];
            Input = sSplit[2];
            Mute = sSplit[3] == "1";
            Volume = Mute ? "Mute" : sSplit[4];
            VolumeProgress = GetVolumeProgress(sSplit[4]);
            ProgressColour = Mute ? ProgressMute : ProgressActive;
        }
        #endregion
        #region Private functions

        /// <summary>
        /// Converts a level string to a fraction: "99" gives 1.0, and any other level is divided by
        /// 100, so "50" gives 0.5 and "98" gives 0.98.
        /// </summary>
        private double GetVolumeProgress(string volume)
        {
            if (volume == "99")
            {
                return 1.0;
            }
            return Convert.ToDouble(volume) / 100;
        }
        #endregion
    }





}
