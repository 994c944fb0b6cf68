using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor {
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WiFiPanel : ContentView {
        /// <summary>
        /// Set only by the tap handler and kept between taps, so an unmatched platform or idiom
        /// reuses the previous link, or null on the first tap.
        /// </summary>
        string URL;
        
        public WiFiPanel ()
		{
            InitializeComponent();
        }

        /// <summary>
        /// Chooses a store page for the current platform and device idiom, then hands it to the
        /// system to open.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    // Only Phone and Tablet set URL; other idioms leave it unchanged.
                    switch (Device.Idiom)
                    {
                        case TargetIdiom.Phone:
                            URL = "https://itunes.apple.com/gb/app/mconnect-control/id635770190?mt=8";
                            break;
                        case TargetIdiom.Tablet:
                            URL = "https://itunes.apple.com/gb/app/mconnect-control-hd/id819072263?mt=8";
                            break;
                    }

                    break;
                case Device.Android:

                    switch (Device.Idiom)
                    {
                        case TargetIdiom.Phone:
                            URL = "https://play.google.com/store/apps/details?id=com.conversdigital.controlpaid";
                            break;
                        case TargetIdiom.Tablet:
                            URL = "https://play.google.com/store/apps/details?id=com.conversdigital.controlhd";
                            break;
                    }

                    break;

                default:
                    break;
            }

            // Any exception from building or opening the Uri is swallowed, so a tap with URL still
            // null simply does nothing.
            try
            {
                Device.OpenUri(new Uri(URL));
            }
            catch (Exception)
            {
            }
        }
    }
}
