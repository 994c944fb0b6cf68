/*
 * Singleton holding boot state. BOT and RDY notifications set and clear IsBooting, and a BYE
 * notification sets IsRebooting and then awaits the BLE disconnect.
 */
using System;

namespace Valbedor.BLE
{
    public class DeviceStatusModel : BaseModel
    {
        DeviceStatusModel() { }

        static readonly DeviceStatusModel instance = new DeviceStatusModel();

        public static DeviceStatusModel Instance
        {
            get
            {
                return instance;
            }
        }

        public bool IsBooting
        {
            get { return isBooting; }
            set { SetProperty(ref isBooting, value, "IsBooting"); }
        }
        
        private bool isBooting;

        /// <summary>
        /// Unlike IsBooting, this setter stores the value and notifies on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public bool IsRebooting { get => isRebooting; set { isRebooting = value; OnPropertyChanged("IsRebooting"); } }

        private bool isRebooting;

        public void handelBOT_Notification()
        {
             IsBooting = true;
        }

        public void handelRDY_Notification()
        {
             IsBooting = false;
        }

        /// <summary>
        /// The method is async void, so callers cannot await the disconnect or observe its
        /// exceptions.
        /// </summary>
        public async void handelBYE_Notification()
        {
             IsRebooting = true;
             await Base.BleDisconnectDevice();
        }
    }
}
