/*
 * Observable records for a paired device (address, name, busy and connected flags) and for an
 * available device (address and name); each setter notifies only when the value actually changes.
 */
namespace Valbedor.BLE
{
    public class BluetoothPairedModel : BaseModel
    {

        string address;
        string friendlyName;
        /// <summary>
        /// IsBusy is not read from the device list; GetPairedDevices sets it to false.
        /// </summary>
        bool isBusy;
        bool isConnected;


        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value, "Address"); }
        }


        public string FriendlyName
        {
            get { return friendlyName; }
            set { SetProperty(ref friendlyName, value, "FriendlyName"); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value, "IsBusy"); }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set { SetProperty(ref isConnected, value, "IsConnected"); }
        }
    }


	/// <summary>
	/// Uses the same change-notification pattern as the paired record, without the connection
	/// state.
	/// </summary>
	public class BluetoothAvaliableModel : BaseModel
	{
		string address;
		string friendlyName;

		public string Address
		{
			get { return address; }
			set { SetProperty(ref address, value, "Address"); }
		}

		public string FriendlyName
		{
			get { return friendlyName; }
			set { SetProperty(ref friendlyName, value, "FriendlyName"); }
		}
	}

}
