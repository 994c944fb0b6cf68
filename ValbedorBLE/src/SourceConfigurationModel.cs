/*
 * Holds one shared copy of a unit's twelve source settings, fills it from the unit, turns it into
 * display rows and writes it back. Config_GetSourceConfig sends ?CGS through CommandV2.GetData and
 * splits each reply line with Utils.SmartSplit. It then converts the text fields with the
 * Converters mappings and fills the five properties of the slot named by the line's first field.
 * GetSourceOverview turns those same properties back into text and replaces SourceConfiguration
 * with twelve rows in slot order. StoreSourceConfig builds one #CSS line per slot from them and
 * sends the lines one after another. Reading should come first, because until then the strings are
 * null and the ints are zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    /// <summary>
    /// Process-wide holder of the twelve source slots shared by every page; each slot is a set of
    /// five flat properties (SRC_n, SRC_n_Input, SRC_n_Legend, SRC_n_CType, SRC_n_Addr) rather than
    /// a collection, so adding a slot means adding all five plus a switch case, an overview row and
    /// a store line.
    /// </summary>
    public class SourceConfigurationModel : BaseModel
    {
        //Singleton implementation
        private static readonly SourceConfigurationModel instance = new SourceConfigurationModel();

        /// <summary>
        /// Stays null until GetSourceOverview runs, so bindings to it show nothing before the first
        /// overview build.
        /// </summary>
        private ObservableCollection<SourcesModel> sourceConfiguration;

        /// <summary>
        /// Private so that Instance is the only way in; every caller reads and writes the same slot
        /// values.
        /// </summary>
        private SourceConfigurationModel()
        {
        }

        /// <summary>
        /// The static field initializer creates the one instance when the type is first used. This
        /// getter does no work of its own, so every caller on any page gets that same object and
        /// its slot values.
        /// </summary>
        public static SourceConfigurationModel Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Fixed display order of the twelve sources; the names here match the literal names
        /// GetSourceOverview passes for slots 0 to 11, so reordering one list without the other
        /// mislabels rows.
        /// </summary>
        private List<SourceItemModel> sourceItem = new List<SourceItemModel>()
        {
            new SourceItemModel{ Number="0", Source="CD", },
            new SourceItemModel{ Number="1", Source="Radio", },
            new SourceItemModel{ Number="2", Source="Net", },
            new SourceItemModel{ Number="3", Source="TV", },
            new SourceItemModel{ Number="4", Source="Tape", },
            new SourceItemModel{ Number="5", Source="Sat", },
            new SourceItemModel{ Number="6", Source="Disc", },
            new SourceItemModel{ Number="7", Source="Cable", },
            new SourceItemModel{ Number="8", Source="DVD", },
            new SourceItemModel{ Number="9", Source="PVR", },
            new SourceItemModel{ Number="10", Source="USB", },
            new SourceItemModel{ Number="11", Source="Game", }
        };

        /// <summary>
        /// Picker choices for the input type; the int stored in SRC_n_Input comes from the
        /// Converters input mapping, so changing this order only stays consistent if that mapping
        /// changes with it.
        /// </summary>
        private List<string> sourceInput = new List<string>()
        {
            "Internal",
            "Bluetooth",
            "SpeakerLink",
            "Other",
            "Last Valid"
        };

        /// <summary>
        /// Picker choices for the control type, nine entries; SRC_n_CType holds the Converters
        /// value for one of these.
        /// </summary>
        private List<string> commsType = new List<string>()
        {
            "NC",
            "1C",
            "2C",
            "3C",
            "4C",
            "5C",
            "6C",
            "7C",
            "8C"
        };

        /// <summary>
        /// Picker choices for the address, eight entries; SRC_n_Addr holds the Converters value for
        /// one of these.
        /// </summary>
        private List<string> address = new List<string>()
        {
            "1A",
            "2A",
            "3A",
            "4A",
            "5A",
            "6A",
            "7A",
            "8A"
        };

        /// <summary>
        /// Hands out the list object itself rather than a copy. A caller that adds, removes or
        /// edits an item changes what every other user of the singleton sees.
        /// </summary>
        public List<SourceItemModel> SourceItem
        {
            // With no setter the list reference cannot be swapped, but its contents can still be
            // changed through the returned reference.
            get => sourceItem;
        }

        /// <summary>
        /// Returns the same shared reference as the other picker lists. This class never reads
        /// these five entries itself; reading and storing go through the Converters input mapping
        /// instead.
        /// </summary>
        public List<string> SourceInput
        {
            get => sourceInput;
        }

        /// <summary>
        /// Nine entries, "NC" then "1C" to "8C". Only callers read this list; the read and store
        /// methods here turn SRC_n_CType into text through Converters instead.
        /// </summary>
        public List<string> CommsType
        {
            get => commsType;
        }

        /// <summary>
        /// Eight entries, "1A" to "8A". The stored SRC_n_Addr int becomes text through
        /// Converters.IntToString_Addr, not by indexing into this list.
        /// </summary>
        public List<string> Address
        {
            get => address;
        }

        /// <summary>
        /// Raises change notification only when the whole collection is replaced, which
        /// GetSourceOverview does on every call, so a bound list rebinds rather than diffs.
        /// </summary>
        public ObservableCollection<SourcesModel> SourceConfiguration
        {
            // Returns the collection GetSourceOverview built last, or null if it has not run yet.
            get { return sourceConfiguration; }
            // Goes through BaseModel.SetProperty, unlike the slot properties below, which call
            // OnPropertyChanged directly. Rows added to the collection later are announced by the
            // ObservableCollection's own change events, not by this setter.
            set { SetProperty(ref sourceConfiguration, value); }
        }

        /// <summary>
        /// Slot number as the unit sent it (for example "0"); it is echoed back as the first field
        /// of each #CSS line, so it stays null, and the line goes out with an empty number, until
        /// Config_GetSourceConfig has seen that slot.
        /// </summary>
        private string src_0;
        public string SRC_0
        {
            get { return src_0; }
            set
            {
                src_0 = value;
                // Raised on every assignment with no equality check, so storing the same number
                // again still notifies bindings. The literal must match the property name exactly
                // or bound views are not refreshed for this property.
                OnPropertyChanged("SRC_0");
            }
        }

        private string src_1;
        /// <summary>
        /// Same pattern as SRC_0. Config_GetSourceConfig sets it only from a reply line whose first
        /// field is exactly "1".
        /// </summary>
        public string SRC_1
        {
            get { return src_1; }
            set
            {
                src_1 = value;
                OnPropertyChanged("SRC_1");
            }
        }

        private string src_2;
        public string SRC_2
        {
            get { return src_2; }
            set
            {
                src_2 = value;
                OnPropertyChanged("SRC_2");
            }
        }

        private string src_3;
        public string SRC_3
        {
            get { return src_3; }
            set
            {
                src_3 = value;
                OnPropertyChanged("SRC_3");
            }
        }

        private string src_4;
        public string SRC_4
        {
            get { return src_4; }
            set
            {
                src_4 = value;
                OnPropertyChanged("SRC_4");
            }
        }

        private string src_5;
        public string SRC_5
        {
            get { return src_5; }
            set
            {
                src_5 = value;
                OnPropertyChanged("SRC_5");
            }
        }

        private string src_6;
        public string SRC_6
        {
            get { return src_6; }
            set
            {
                src_6 = value;
                OnPropertyChanged("SRC_6");
            }
        }

        private string src_7;
        public string SRC_7
        {
            get { return src_7; }
            set
            {
                src_7 = value;
                OnPropertyChanged("SRC_7");
            }
        }

        private string src_8;
        public string SRC_8
        {
            get { return src_8; }
            set
            {
                src_8 = value;
                OnPropertyChanged("SRC_8");
            }
        }

        private string src_9;
        public string SRC_9
        {
            get { return src_9; }
            set
            {
                src_9 = value;
                OnPropertyChanged("SRC_9");
            }
        }

        private string src_10;
        public string SRC_10
        {
            get { return src_10; }
            set
            {
                src_10 = value;
                OnPropertyChanged("SRC_10");
            }
        }

        private string src_11;
        public string SRC_11
        {
            get { return src_11; }
            set
            {
                src_11 = value;
                OnPropertyChanged("SRC_11");
            }
        }

        /// <summary>
        /// The SRC_n_Input, SRC_n_CType and SRC_n_Addr values are the ints from the Converters
        /// StringToInt mappings and are turned back into text with the matching IntToString calls
        /// when shown or stored.
        /// </summary>
        private int src_0_Input;
        /// <summary>
        /// Zero until the slot is read. An unread slot is shown and stored as whatever
        /// Converters.IntToString_SourceInput gives for zero.
        /// </summary>
        public int SRC_0_Input
        {
            get { return src_0_Input; }
            set
            {
                // Besides producing the input text, this value is the second argument to
                // IntToString_CommsType for the same slot, both in the overview row and in the
                // #CSS line.
                src_0_Input = value;
                OnPropertyChanged("SRC_0_Input");
            }
        }

        private int src_1_Input;
        public int SRC_1_Input
        {
            get { return src_1_Input; }
            set
            {
                src_1_Input = value;
                OnPropertyChanged("SRC_1_Input");
            }
        }

        private int src_2_Input;
        public int SRC_2_Input
        {
            get { return src_2_Input; }
            set
            {
                src_2_Input = value;
                OnPropertyChanged("SRC_2_Input");
            }
        }

        private int src_3_Input;
        public int SRC_3_Input
        {
            get { return src_3_Input; }
            set
            {
                src_3_Input = value;
                OnPropertyChanged("SRC_3_Input");
            }
        }

        private int src_4_Input;
        public int SRC_4_Input
        {
            get { return src_4_Input; }
            set
            {
                src_4_Input = value;
                OnPropertyChanged("SRC_4_Input");
            }
        }

        private int src_5_Input;
        public int SRC_5_Input
        {
            get { return src_5_Input; }
            set
            {
                src_5_Input = value;
                OnPropertyChanged("SRC_5_Input");
            }
        }

        private int src_6_Input;
        public int SRC_6_Input
        {
            get { return src_6_Input; }
            set
            {
                src_6_Input = value;
                OnPropertyChanged("SRC_6_Input");
            }
        }

        private int src_7_Input;
        public int SRC_7_Input
        {
            get { return src_7_Input; }
            set
            {
                src_7_Input = value;
                OnPropertyChanged("SRC_7_Input");
            }
        }

        private int src_8_Input;
        public int SRC_8_Input
        {
            get { return src_8_Input; }
            set
            {
                src_8_Input = value;
                OnPropertyChanged("SRC_8_Input");
            }
        }

        private int src_9_Input;
        public int SRC_9_Input
        {
            get { return src_9_Input; }
            set
            {
                src_9_Input = value;
                OnPropertyChanged("SRC_9_Input");
            }
        }

        private int src_10_Input;
        public int SRC_10_Input
        {
            get { return src_10_Input; }
            set
            {
                src_10_Input = value;
                OnPropertyChanged("SRC_10_Input");
            }
        }

        private int src_11_Input;
        public int SRC_11_Input
        {
            get { return src_11_Input; }
            set
            {
                src_11_Input = value;
                OnPropertyChanged("SRC_11_Input");
            }
        }

        /// <summary>
        /// Legend text is kept exactly as it came from the split line and is written back between
        /// double quotes, so a legend that itself holds a double quote would break the quoting of
        /// the #CSS line.
        /// </summary>
        private string src_0_Legend;
        /// <summary>
        /// Null until the slot is read. GetSourceOverview passes that null straight into the row,
        /// and StoreSourceConfig writes it as an empty quoted field because string interpolation
        /// turns null into empty text.
        /// </summary>
        public string SRC_0_Legend
        {
            get { return src_0_Legend; }
            set
            {
                src_0_Legend = value;
                OnPropertyChanged("SRC_0_Legend");
            }
        }

        private string src_1_Legend;
        public string SRC_1_Legend
        {
            get { return src_1_Legend; }
            set
            {
                src_1_Legend = value;
                OnPropertyChanged("SRC_1_Legend");
            }
        }

        private string src_2_Legend;
        public string SRC_2_Legend
        {
            get { return src_2_Legend; }
            set
            {
                src_2_Legend = value;
                OnPropertyChanged("SRC_2_Legend");
            }
        }

        private string src_3_Legend;
        public string SRC_3_Legend
        {
            get { return src_3_Legend; }
            set
            {
                src_3_Legend = value;
                OnPropertyChanged("SRC_3_Legend");
            }
        }

        private string src_4_Legend;
        public string SRC_4_Legend
        {
            get { return src_4_Legend; }
            set
            {
                src_4_Legend = value;
                OnPropertyChanged("SRC_4_Legend");
            }
        }

        private string src_5_Legend;
        public string SRC_5_Legend
        {
            get { return src_5_Legend; }
            set
            {
                src_5_Legend = value;
                OnPropertyChanged("SRC_5_Legend");
            }
        }

        private string src_6_Legend;
        public string SRC_6_Legend
        {
            get { return src_6_Legend; }
            set
            {
                src_6_Legend = value;
                OnPropertyChanged("SRC_6_Legend");
            }
        }

        private string src_7_Legend;
        public string SRC_7_Legend
        {
            get { return src_7_Legend; }
            set
            {
                src_7_Legend = value;
                OnPropertyChanged("SRC_7_Legend");
            }
        }

        private string src_8_Legend;
        public string SRC_8_Legend
        {
            get { return src_8_Legend; }
            set
            {
                src_8_Legend = value;
                OnPropertyChanged("SRC_8_Legend");
            }
        }

        private string src_9_Legend;
        public string SRC_9_Legend
        {
            get { return src_9_Legend; }
            set
            {
                src_9_Legend = value;
                OnPropertyChanged("SRC_9_Legend");
            }
        }

        private string src_10_Legend;
        public string SRC_10_Legend
        {
            get { return src_10_Legend; }
            set
            {
                src_10_Legend = value;
                OnPropertyChanged("SRC_10_Legend");
            }
        }

        private string src_11_Legend;
        public string SRC_11_Legend
        {
            get { return src_11_Legend; }
            set
            {
                src_11_Legend = value;
                OnPropertyChanged("SRC_11_Legend");
            }
        }

        /// <summary>
        /// Rendered through IntToString_CommsType together with SRC_0_Input. The overview row and
        /// the #CSS line use the same call, so both give the same text for the same pair of values.
        /// </summary>
        private int src_0_CType;
        public int SRC_0_CType
        {
            get { return src_0_CType; }
            set
            {
                src_0_CType = value;
                OnPropertyChanged("SRC_0_CType");
            }
        }

        private int src_1_CType;
        public int SRC_1_CType
        {
            get { return src_1_CType; }
            set
            {
                src_1_CType = value;
                OnPropertyChanged("SRC_1_CType");
            }
        }

        private int src_2_CType;
        public int SRC_2_CType
        {
            get { return src_2_CType; }
            set
            {
                src_2_CType = value;
                OnPropertyChanged("SRC_2_CType");
            }
        }

        private int src_3_CType;
        public int SRC_3_CType
        {
            get { return src_3_CType; }
            set
            {
                src_3_CType = value;
                OnPropertyChanged("SRC_3_CType");
            }
        }

        private int src_4_CType;
        public int SRC_4_CType
        {
            get { return src_4_CType; }
            set
            {
                src_4_CType = value;
                OnPropertyChanged("SRC_4_CType");
            }
        }

        private int src_5_CType;
        public int SRC_5_CType
        {
            get { return src_5_CType; }
            set
            {
                src_5_CType = value;
                OnPropertyChanged("SRC_5_CType");
            }
        }

        private int src_6_CType;
        public int SRC_6_CType
        {
            get { return src_6_CType; }
            set
            {
                src_6_CType = value;
                OnPropertyChanged("SRC_6_CType");
            }
        }

        private int src_7_CType;
        public int SRC_7_CType
        {
            get { return src_7_CType; }
            set
            {
                src_7_CType = value;
                OnPropertyChanged("SRC_7_CType");
            }
        }

        private int src_8_CType;
        public int SRC_8_CType
        {
            get { return src_8_CType; }
            set
            {
                src_8_CType = value;
                OnPropertyChanged("SRC_8_CType");
            }
        }

        private int src_9_CType;
        public int SRC_9_CType
        {
            get { return src_9_CType; }
            set
            {
                src_9_CType = value;
                OnPropertyChanged("SRC_9_CType");
            }
        }

        private int src_10_CType;
        public int SRC_10_CType
        {
            get { return src_10_CType; }
            set
            {
                src_10_CType = value;
                OnPropertyChanged("SRC_10_CType");
            }
        }

        private int src_11_CType;
        public int SRC_11_CType
        {
            get { return src_11_CType; }
            set
            {
                src_11_CType = value;
                OnPropertyChanged("SRC_11_CType");
            }
        }

        /// <summary>
        /// Zero before any read. It stays as the int from StringToInt_Addr and is turned back into
        /// text only when a row or a #CSS line is built.
        /// </summary>
        private int src_0_Addr;
        public int SRC_0_Addr
        {
            get { return src_0_Addr; }
            set
            {
                src_0_Addr = value;
                OnPropertyChanged("SRC_0_Addr");
            }
        }

        private int src_1_Addr;
        public int SRC_1_Addr
        {
            get { return src_1_Addr; }
            set
            {
                src_1_Addr = value;
                OnPropertyChanged("SRC_1_Addr");
            }
        }

        private int src_2_Addr;
        public int SRC_2_Addr
        {
            get { return src_2_Addr; }
            set
            {
                src_2_Addr = value;
                OnPropertyChanged("SRC_2_Addr");
            }
        }

        private int src_3_Addr;
        public int SRC_3_Addr
        {
            get { return src_3_Addr; }
            set
            {
                src_3_Addr = value;
                OnPropertyChanged("SRC_3_Addr");
            }
        }

        private int src_4_Addr;
        public int SRC_4_Addr
        {
            get { return src_4_Addr; }
            set
            {
                src_4_Addr = value;
                OnPropertyChanged("SRC_4_Addr");
            }
        }

        private int src_5_Addr;
        public int SRC_5_Addr
        {
            get { return src_5_Addr; }
            set
            {
                src_5_Addr = value;
                OnPropertyChanged("SRC_5_Addr");
            }
        }

        private int src_6_Addr;
        public int SRC_6_Addr
        {
            get { return src_6_Addr; }
            set
            {
                src_6_Addr = value;
                OnPropertyChanged("SRC_6_Addr");
            }
        }

        private int src_7_Addr;
        public int SRC_7_Addr
        {
            get { return src_7_Addr; }
            set
            {
                src_7_Addr = value;
                OnPropertyChanged("SRC_7_Addr");
            }
        }

        private int src_8_Addr;
        public int SRC_8_Addr
        {
            get { return src_8_Addr; }
            set
            {
                src_8_Addr = value;
                OnPropertyChanged("SRC_8_Addr");
            }
        }

        private int src_9_Addr;
        public int SRC_9_Addr
        {
            get { return src_9_Addr; }
            set
            {
                src_9_Addr = value;
                OnPropertyChanged("SRC_9_Addr");
            }
        }

        private int src_10_Addr;
        public int SRC_10_Addr
        {
            get { return src_10_Addr; }
            set
            {
                src_10_Addr = value;
                OnPropertyChanged("SRC_10_Addr");
            }
        }

        private int src_11_Addr;
        public int SRC_11_Addr
        {
            get { return src_11_Addr; }
            set
            {
                src_11_Addr = value;
                OnPropertyChanged("SRC_11_Addr");
            }
        }

        //this is updating the source configuration first page with the input,address,commstype and legend settings
        public async Task Config_GetSourceConfig()
        {
            // Queries the unit with ?CGS and expects one reply line per source; a null reply
            // leaves every slot holding its earlier values.
            List<string> lines = await CommandV2.GetData("?CGS");
            // A null reply returns at once, while an empty list runs the loop zero times. In both
            // cases no property is touched.
            if (lines == null)
                return;
            // Lines are handled in reply order. If a slot number appears twice, the slot ends with
            // the values of the later line, because each case overwrites all five properties.
            foreach (var line in lines)
            {
                // Each line splits into at least five fields: slot number, input type, legend,
                // control type, address; a shorter line throws IndexOutOfRangeException on the
                // field reads below.
                string[] sSplit = Utils.SmartSplit(line);
                // An empty split stops reading all remaining lines, not just this one.
                if (sSplit.Length == 0)
                {
                    break;
                }

                // Only slot numbers "0" to "11" are taken; any other first field is ignored
                // silently.
                switch (sSplit[0])
                {
                    // The match is an exact string comparison, so a first field such as "00" or "
                    // 0" matches no case.
                    case "0":
                        // All three conversions run before any property is set, so a converter
                        // that throws leaves this slot wholly unchanged.
                        int input = Converters.StringToInt_SourceInput(sSplit[1]);
                        // Field 3 is the control type and field 4 the address. Field 2, the
                        // legend, needs no conversion and is stored as text below.
                        int ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        // There is no catch here, so an exception from any converter leaves the
                        // whole method and the rest of the reply lines are not applied.
                        int addr = Converters.StringToInt_Addr(sSplit[4]);
                        // Stores the first field itself, so SRC_n keeps the unit's exact text, for
                        // example "0".
                        SRC_0 = sSplit[0];
                        // Each assignment raises its own change notification. A bound view sees
                        // five separate updates per slot, in the order number, input, legend,
                        // control type, address.
                        SRC_0_Input = input;
                        SRC_0_Legend = sSplit[2];
                        SRC_0_CType = ctype;
                        SRC_0_Addr = addr;
                        // Leaves only the switch; the foreach goes on to the next reply line.
                        break;

                    // The input, ctype and addr locals declared in case "0" belong to the whole
                    // switch block, so this case and every later one assign them instead of
                    // declaring new ones.
                    case "1":

                        // Values left over from an earlier line are overwritten here before they
                        // are used, so nothing carries over from one slot to another.
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_1 = sSplit[0];
                        SRC_1_Input = input;
                        SRC_1_Legend = sSplit[2];
                        SRC_1_CType = ctype;
                        SRC_1_Addr = addr;
                        break;
                    // Slot 2 ends up in the row GetSourceOverview labels "Net", and its #CSS line
                    // is the third one sent.
                    case "2":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_2 = sSplit[0];
                        SRC_2_Input = input;
                        SRC_2_Legend = sSplit[2];
                        SRC_2_CType = ctype;
                        SRC_2_Addr = addr;
                        break;

                    // Slot 3 becomes the "TV" row in the overview and the fourth #CSS line sent.
                    case "3":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_3 = sSplit[0];
                        SRC_3_Input = input;
                        SRC_3_Legend = sSplit[2];
                        SRC_3_CType = ctype;
                        SRC_3_Addr = addr;
                        break;

                    // Slot 4 becomes the "Tape" row in the overview.
                    case "4":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_4 = sSplit[0];
                        SRC_4_Input = input;
                        SRC_4_Legend = sSplit[2];
                        SRC_4_CType = ctype;
                        SRC_4_Addr = addr;
                        break;

                    // Slot 5 becomes the "Sat" row.
                    case "5":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_5 = sSplit[0];
                        SRC_5_Input = input;
                        SRC_5_Legend = sSplit[2];
                        SRC_5_CType = ctype;
                        SRC_5_Addr = addr;
                        break;

                    // Slot 6 becomes the "Disc" row.
                    case "6":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_6 = sSplit[0];
                        SRC_6_Input = input;
                        SRC_6_Legend = sSplit[2];
                        SRC_6_CType = ctype;
                        SRC_6_Addr = addr;
                        break;

                    // Slot 7 becomes the "Cable" row.
                    case "7":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_7 = sSplit[0];
                        SRC_7_Input = input;
                        SRC_7_Legend = sSplit[2];
                        SRC_7_CType = ctype;
                        SRC_7_Addr = addr;
                        break;

                    // Slot 8 becomes the "DVD" row.
                    case "8":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_8 = sSplit[0];
                        SRC_8_Input = input;
                        SRC_8_Legend = sSplit[2];
                        SRC_8_CType = ctype;
                        SRC_8_Addr = addr;
                        break;

                    // Slot 9 becomes the "PVR" row.
                    case "9":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_9 = sSplit[0];
                        SRC_9_Input = input;
                        SRC_9_Legend = sSplit[2];
                        SRC_9_CType = ctype;
                        SRC_9_Addr = addr;
                        break;

                    // Matched as text, not as a number, so "10" cannot be confused with "1". Slot
                    // 10 becomes the "USB" row.
                    case "10":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_10 = sSplit[0];
                        SRC_10_Input = input;
                        SRC_10_Legend = sSplit[2];
                        SRC_10_CType = ctype;
                        SRC_10_Addr = addr;
                        break;

                    // "11" is the highest number accepted. A line starting with "12" or more
                    // matches no case and is dropped.
                    case "11":
                        input = Converters.StringToInt_SourceInput(sSplit[1]);
                        ctype = Converters.StringToInt_CommsType(sSplit[3]);
                        addr = Converters.StringToInt_Addr(sSplit[4]);
                        SRC_11 = sSplit[0];
                        SRC_11_Input = input;
                        SRC_11_Legend = sSplit[2];
                        SRC_11_CType = ctype;
                        SRC_11_Addr = addr;
                        break;
                }
            }
        }

        //Checks through every source settings and adds them as sources to the the Source Configuration 
        //page under normal settings
        public async Task<bool> GetSourceOverview()
        {
            // Rebuilds the list from the current slot values in fixed order 0 to 11, pairing each
            // slot with its source name, for example slot 3 with "TV".
            SourceConfiguration = new ObservableCollection<SourcesModel>();
            // Built from whatever the properties hold right now. Before Config_GetSourceConfig has
            // run, SRC_0 and SRC_0_Legend are null and the three ints are zero, and those values
            // are passed to the row and converters as they are.
            SourceConfiguration.Add(new SourcesModel(SRC_0, "CD", Converters.IntToString_SourceInput(SRC_0_Input),
                SRC_0_Legend, Converters.IntToString_CommsType(SRC_0_CType, SRC_0_Input),
                Converters.IntToString_Addr(SRC_0_Addr)));
            // Rows are added by position, so a row's index in SourceConfiguration equals its slot
            // number; this row is index 1.
            SourceConfiguration.Add(new SourcesModel(SRC_1, "Radio", Converters.IntToString_SourceInput(SRC_1_Input),
                SRC_1_Legend, Converters.IntToString_CommsType(SRC_1_CType, SRC_1_Input),
                Converters.IntToString_Addr(SRC_1_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_2, "Net", Converters.IntToString_SourceInput(SRC_2_Input),
                SRC_2_Legend, Converters.IntToString_CommsType(SRC_2_CType, SRC_2_Input),
                Converters.IntToString_Addr(SRC_2_Addr)));
            // For example, with SRC_3_CType and SRC_3_Input both zero, the control type column
            // comes from IntToString_CommsType(0, 0).
            SourceConfiguration.Add(new SourcesModel(SRC_3, "TV", Converters.IntToString_SourceInput(SRC_3_Input),
                SRC_3_Legend, Converters.IntToString_CommsType(SRC_3_CType, SRC_3_Input),
                Converters.IntToString_Addr(SRC_3_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_4, "Tape", Converters.IntToString_SourceInput(SRC_4_Input),
                SRC_4_Legend, Converters.IntToString_CommsType(SRC_4_CType, SRC_4_Input),
                Converters.IntToString_Addr(SRC_4_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_5, "Sat", Converters.IntToString_SourceInput(SRC_5_Input),
                SRC_5_Legend, Converters.IntToString_CommsType(SRC_5_CType, SRC_5_Input),
                Converters.IntToString_Addr(SRC_5_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_6, "Disc", Converters.IntToString_SourceInput(SRC_6_Input),
                SRC_6_Legend, Converters.IntToString_CommsType(SRC_6_CType, SRC_6_Input),
                Converters.IntToString_Addr(SRC_6_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_7, "Cable", Converters.IntToString_SourceInput(SRC_7_Input),
                SRC_7_Legend, Converters.IntToString_CommsType(SRC_7_CType, SRC_7_Input),
                Converters.IntToString_Addr(SRC_7_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_8, "DVD", Converters.IntToString_SourceInput(SRC_8_Input),
                SRC_8_Legend, Converters.IntToString_CommsType(SRC_8_CType, SRC_8_Input),
                Converters.IntToString_Addr(SRC_8_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_9, "PVR", Converters.IntToString_SourceInput(SRC_9_Input),
                SRC_9_Legend, Converters.IntToString_CommsType(SRC_9_CType, SRC_9_Input),
                Converters.IntToString_Addr(SRC_9_Addr)));
            SourceConfiguration.Add(new SourcesModel(SRC_10, "USB", Converters.IntToString_SourceInput(SRC_10_Input),
                SRC_10_Legend, Converters.IntToString_CommsType(SRC_10_CType, SRC_10_Input),
                Converters.IntToString_Addr(SRC_10_Addr)));
            // Twelfth row, index 11. Because the collection was created fresh above, each call
            // ends with exactly twelve rows and no rows from earlier calls.
            SourceConfiguration.Add(new SourcesModel(SRC_11, "Game", Converters.IntToString_SourceInput(SRC_11_Input),
                SRC_11_Legend, Converters.IntToString_CommsType(SRC_11_CType, SRC_11_Input),
                Converters.IntToString_Addr(SRC_11_Addr)));

            // Always returns true; nothing here awaits, so the method finishes synchronously.
            return true;
        }

        /// <summary>
        /// Writes all twelve slots back to the unit, one #CSS command per slot in order 0 to 11.
        /// </summary>
        public async Task<bool> StoreSourceConfig()
        {
            // Starts true so that the &= below can only clear it; once a send returns false, the
            // result stays false.
            var result = true;
            // All twelve lines are built before the first send. The values sent are the ones the
            // properties held at this moment, even if a page edits a slot while sending is under
            // way.
            List<string> commands = new List<string>();
            // Line layout: #CSS, the bare slot number, then the input, legend, control type and
            // address each in double quotes, for example #CSS 0 "Internal" "CD" "1C" "1A" with the
            // texts the converters give.
            commands.Add($"#CSS {SRC_0} \"{Converters.IntToString_SourceInput(SRC_0_Input)}\" \"{SRC_0_Legend}\" \"{Converters.IntToString_CommsType(SRC_0_CType, SRC_0_Input)}\" \"{Converters.IntToString_Addr(SRC_0_Addr)}\"");
            // Same layout as the slot 0 line; slot 1 goes out second.
            commands.Add($"#CSS {SRC_1} \"{Converters.IntToString_SourceInput(SRC_1_Input)}\" \"{SRC_1_Legend}\" \"{Converters.IntToString_CommsType(SRC_1_CType, SRC_1_Input)}\" \"{Converters.IntToString_Addr(SRC_1_Addr)}\"");
            commands.Add($"#CSS {SRC_2} \"{Converters.IntToString_SourceInput(SRC_2_Input)}\" \"{SRC_2_Legend}\" \"{Converters.IntToString_CommsType(SRC_2_CType, SRC_2_Input)}\" \"{Converters.IntToString_Addr(SRC_2_Addr)}\"");
            commands.Add($"#CSS {SRC_3} \"{Converters.IntToString_SourceInput(SRC_3_Input)}\" \"{SRC_3_Legend}\" \"{Converters.IntToString_CommsType(SRC_3_CType, SRC_3_Input)}\" \"{Converters.IntToString_Addr(SRC_3_Addr)}\"");
            commands.Add($"#CSS {SRC_4} \"{Converters.IntToString_SourceInput(SRC_4_Input)}\" \"{SRC_4_Legend}\" \"{Converters.IntToString_CommsType(SRC_4_CType, SRC_4_Input)}\" \"{Converters.IntToString_Addr(SRC_4_Addr)}\"");
            commands.Add($"#CSS {SRC_5} \"{Converters.IntToString_SourceInput(SRC_5_Input)}\" \"{SRC_5_Legend}\" \"{Converters.IntToString_CommsType(SRC_5_CType, SRC_5_Input)}\" \"{Converters.IntToString_Addr(SRC_5_Addr)}\"");
            commands.Add($"#CSS {SRC_6} \"{Converters.IntToString_SourceInput(SRC_6_Input)}\" \"{SRC_6_Legend}\" \"{Converters.IntToString_CommsType(SRC_6_CType, SRC_6_Input)}\" \"{Converters.IntToString_Addr(SRC_6_Addr)}\"");
            commands.Add($"#CSS {SRC_7} \"{Converters.IntToString_SourceInput(SRC_7_Input)}\" \"{SRC_7_Legend}\" \"{Converters.IntToString_CommsType(SRC_7_CType, SRC_7_Input)}\" \"{Converters.IntToString_Addr(SRC_7_Addr)}\"");
            commands.Add($"#CSS {SRC_8} \"{Converters.IntToString_SourceInput(SRC_8_Input)}\" \"{SRC_8_Legend}\" \"{Converters.IntToString_CommsType(SRC_8_CType, SRC_8_Input)}\" \"{Converters.IntToString_Addr(SRC_8_Addr)}\"");
            commands.Add($"#CSS {SRC_9} \"{Converters.IntToString_SourceInput(SRC_9_Input)}\" \"{SRC_9_Legend}\" \"{Converters.IntToString_CommsType(SRC_9_CType, SRC_9_Input)}\" \"{Converters.IntToString_Addr(SRC_9_Addr)}\"");
            commands.Add($"#CSS {SRC_10} \"{Converters.IntToString_SourceInput(SRC_10_Input)}\" \"{SRC_10_Legend}\" \"{Converters.IntToString_CommsType(SRC_10_CType, SRC_10_Input)}\" \"{Converters.IntToString_Addr(SRC_10_Addr)}\"");
            // Last line, for slot 11. The list now holds exactly twelve entries, in slot order 0
            // to 11.
            commands.Add($"#CSS {SRC_11} \"{Converters.IntToString_SourceInput(SRC_11_Input)}\" \"{SRC_11_Legend}\" \"{Converters.IntToString_CommsType(SRC_11_CType, SRC_11_Input)}\" \"{Converters.IntToString_Addr(SRC_11_Addr)}\"");

            // Sends in sequence and waits for each before the next; every send runs even after one
            // fails.
            foreach (var cmd in commands)
            {
                // The compound & on bool evaluates both sides, so the await runs for every
                // command. With send results true, false, true, the running value goes true,
                // false, false and the method returns false.
                result &= await CommandV2.SendCommand(cmd);
            }

            // True only when every slot was stored.
            return result;
        }
    }
}
