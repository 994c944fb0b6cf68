/*
 * Maps short text codes to integer or boolean values and back, one pair of methods per setting.
 * The switch-based pairs fall back to 0 or an empty string for unknown input, while the CommsType
 * and Addr parsers use int.Parse on the first character and throw when it is not a digit.
 */
using System;

namespace Valbedor.BLE
{
    public static class Converters
    {
        /// <summary>
        /// NW, BT, SL, OT and LV map to 0 through 4; any other code, including null, also gives 0,
        /// the same as NW.
        /// </summary>
        public static int StringToInt_SourceInput(string value)
        {
            int returnvalue = 0;
            switch (value)
            {
                case "NW":
                    returnvalue = 0;
                    break;
                case "BT":
                    returnvalue = 1;
                    break;
                case "SL":
                    returnvalue = 2;
                    break;
                case "OT":
                    returnvalue = 3;
                    break;
                case "LV":
                    returnvalue = 4;
                    break;
                default:
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// Reverses the mapping above for 0 through 4; any other number gives an empty string.
        /// </summary>
        public static string IntToString_SourceInput(int value)
        {
            var returnvalue = "";
            switch (value)
            {
                case 0:
                    returnvalue = "NW";
                    break;
                case 1:
                    returnvalue = "BT";
                    break;
                case 2:
                    returnvalue = "SL";
                    break;
                case 3:
                    returnvalue = "OT";
                    break;
                case 4:
                    returnvalue = "LV";
                    break;
                default:
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// NC gives 0; anything else is read from its first digit, so "4C" gives 4. Empty text or a
        /// first character that is not a digit throws.
        /// </summary>
        public static int StringToInt_CommsType(string value)
        {
            int returnvalue = 0;

            if (value == "NC")
            {
                returnvalue = 0;
            }
            else
            {
                returnvalue = int.Parse(value.Substring(0, 1));
            }
            return returnvalue;
        }
        /// <summary>
        /// Only input decides the result: 0 or 1 gives "4C" and any other number "NC".
        /// </summary>
        public static string IntToString_CommsType(int value, int input)
        {
            string returnvalue = "";
            if (input == 0)
            {
                returnvalue = "4C";
            }
            else if (input == 1)
            {
                returnvalue = "4C";
            }
            else
            {
                returnvalue = "NC";
            }


            return returnvalue;
        }

        /// <summary>
        /// Reads the leading digit as a one-based address and returns it zero-based, so "2A" gives
        /// 1; IntToString_Addr reverses this, turning 1 into "2A".
        /// </summary>
        public static int StringToInt_Addr(string value)
        {
            return int.Parse(value.Substring(0, 1)) - 1;
        }

        public static string IntToString_Addr(int value)
        {
            return string.Format("{0}A", value + 1);
        }

        /// <summary>
        /// Values of 28 and up map to 1 and above, so "30" gives 3; 27 or below and unparseable
        /// text give 0. IntToString_StartVolume writes 0 as "27", so 0 and "27" round-trip.
        /// </summary>
        public static int StringToInt_StartVolume(string value)
        {
            int returnvalue = 0;
            int startVol = 0;
            try
            {
                startVol = int.Parse(value);
            }
            catch (Exception)
            {
                startVol = 0;
            }
            if (startVol >= 28)
                returnvalue = startVol - 27;
            return returnvalue;
        }
        public static string IntToString_StartVolume(int value)
        {
            if (value == 0)
            {
                return "27";
            }
            return (value + 27).ToString();
        }

        /// <summary>
        /// Uses an offset of 28 rather than 27: "30" gives 2 and 2 goes back to "30". Values below
        /// 28 or unparseable text give 0, which IntToString_MaxVolume writes as "28".
        /// </summary>
        public static int StringToInt_MaxVolume(string value)
        {
            int returnvalue = 0;
            int maxVol = 0;
            try
            {
                maxVol = int.Parse(value);
            }
            catch (Exception)
            {
                maxVol = 0;
            }
            if (maxVol >= 28)
                returnvalue = maxVol - 28;
            return returnvalue;
        }
        public static string IntToString_MaxVolume(int value)
        {
            return (value + 28).ToString();
        }

        /// <summary>
        /// Case-insensitive, so "ON" is true; any value other than on, including off, is false. A
        /// null argument throws at ToLower.
        /// </summary>
        public static Boolean OnOffToBool(string value)
        {
            switch (value.ToLower())
            {
                case "on":
                    return true;
                case "off":
                    return false;
                default:
                    return false;
            }
        }

        public static string BoolToOnOFF(bool value)
        {
            if (value)
            {
                return "on";
            }
            return "off";
        }
    }
}
