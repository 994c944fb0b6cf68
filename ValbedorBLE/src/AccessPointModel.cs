/*
 * Holds one access point entry: its SSID, a quality number, security as both text and a number, a
 * passphrase and an IsOther flag. Every setter stores its value through the inherited SetProperty.
 */
namespace Valbedor.BLE
{
    public class AccessPointModel : BaseModel
    {
        private string _Ssid;
        public string Ssid
        {
            get { return _Ssid; }
            set { SetProperty(ref _Ssid, value); }
        }

        private int _Quality;
        public int Quality
        {
            get { return _Quality; }
            set { SetProperty(ref _Quality, value); }
        }

        private string _Security;
        public string Security
        {
            get { return _Security; }
            set { SetProperty(ref _Security, value); }
        }

        /// <summary>
        /// Security and SecurityInt are separate fields; nothing here keeps them in agreement.
        /// </summary>
        private int _SecurityInt;
        public int SecurityInt
        {
            get { return _SecurityInt; }
            set { SetProperty(ref _SecurityInt, value); }
        }

        private string _Passphrase;
        public string Passphrase
        {
            get { return _Passphrase; }
            set { SetProperty(ref _Passphrase, value); }
        }

        private bool _IsOther;
        public bool IsOther
        {
            get { return _IsOther; }
            set { SetProperty(ref _IsOther, value); }
        }

    }
}
