/*
 * Sorts each complete line received over BLE by its first character and routes it. Lines starting
 * with * are replies to commands and land in the static response field that CommandV2 polls,
 * except that lines between *DAF and *DAS are first gathered into one newline-joined block. Lines
 * starting with ! are unsolicited notifications forwarded to the matching model singleton. Any
 * other line becomes the response, or part of an open block. Every line, even an empty one,
 * restarts the ping timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

namespace Valbedor.BLE
{
    public class Parser
    {
        //For Responding to Commands
        public static string response;
        /// <summary>
        /// True between a *DAF line and the following *DAS; while set, plain lines go to dataBlock
        /// instead of response.
        /// </summary>
        Boolean foundStart;
        StringBuilder dataBlock = new StringBuilder();

        public void Init(string value)
        {
            PingTimer.Init();
            // Exceptions are swallowed, so a line starting with * or ! but shorter than four
            // characters throws in Substring and is silently dropped.
            try
            {

                if (value.Length == 0)
                    return;

                var firstItemValues = value.Substring(0, 1);

                switch (firstItemValues)
                {
                    case "*": // Commands Responses
                        Handle_CommandResponse(value);
                        break;
                    case "!": // Unsolicited Response
                        Handle_UnsolicitedResponse(value);
                        break;
                    default:
                        if (foundStart)
                        {
                            dataBlock.Append(value + Environment.NewLine);
                            break;
                        }
                        else
                        {
                            response = value;
                        }
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        private void Handle_CommandResponse(string value)
        {
            // Upper-cased, so "*daf" matches *DAF; the rest of the line keeps its case.
            var item = value.Substring(0, 4).ToUpper();
            switch (item)
            {
                // The *DAF line itself is not kept; only the lines after it and the closing *DAS
                // line are.
                case "*DAF":
                    foundStart = true;
                    break;
                // A *DAS with no open block is ignored and leaves response unchanged.
                case "*DAS":
                    if (foundStart)
                    {
                        dataBlock.Append(value);
                        response = dataBlock.ToString();
                        dataBlock.Clear();
                        foundStart = false;
                    }
                    break;
                default:
                    // Every other * line, such as *AOK, *ERR or *CGV replies, replaces response
                    // whole, overwriting any reply not yet read.
                    response = value;
                    break;

            }
        }

        private void Handle_UnsolicitedResponse(string value)
        {
            // Unsolicited lines reach ReceivedEvent twice: once raw from Base and once here with a
            // prefix.
            Base.ReceivedMessageEvent("Unsolicited Response: " + value);
            var uItem = value.Substring(0, 4).ToUpper();

            // Codes not listed below are only reported through ReceivedEvent.
            switch (uItem)
            {
                case "!FUS":
                    // Handlers get the line with its four-character code removed, so "!SRCBT"
                    // passes "BT".
                    UpdateModel.Instance.handelFUS_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!FUP":
                    UpdateModel.Instance.handelFUP_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!FUE":
                    UpdateModel.Instance.handelFUE_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!WPS":
                    NetworkModel.Instance.handelWPS_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!LAN":
                    NetworkModel.Instance.handelLAN_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!WAN":
                    NetworkModel.Instance.handelWAN_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!BDC":
                    BluetoothDevicesModel.Instance.handelBDC_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!BDD":
                    BluetoothDevicesModel.Instance.handelBDD_ResposneParameter(value.Remove(0, 4));
                    break;
                case "!BOT":
                    DeviceStatusModel.Instance.handelBOT_Notification();
                    break;
                case "!RDY":
                    DeviceStatusModel.Instance.handelRDY_Notification();
                    break;
                case "!BYE":
                    DeviceStatusModel.Instance.handelBYE_Notification();
                    break;
                case "!OFF":
                    ControlModel.Instance.handelOFF_Notification();
                    break;
                case "!SRC":
                    ControlModel.Instance.handelSRC_Notification(value.Remove(0, 4));
                    break;
                case "!VMU":
                    ControlModel.Instance.handelVMU_Notification(value.Remove(0, 4));
                    break;


            }
        }
    }
}
