/*
 * Keeps a connection alive by sending #PNG after 60 s with no incoming lines, and tears the link
 * down when a ping or a send fails. Parser calls Init for every received line: the first call
 * creates the timer and subscribes to connection changes, and later calls restart the one-shot
 * countdown. A Disconnected state, a failed ping or SendFailed stops and discards the timer, so
 * the next received line builds a new one.
 */
using System;
using Xamarin.Forms;

namespace Valbedor.BLE
{
    public static class PingTimer
    {
        private static Timer PNGTimer;

        public static void Init()
        {
            if (PNGTimer == null)
            {
                // A newly created timer is not started here; it first counts down when a later
                // Init call restarts it.
                PNGTimer = new Timer(TimeSpan.FromSeconds(60), SendPing);
                Base.ConnectStateChanged += ConnectedDevice_StateChanged;
            }
            else
            {
                PNGTimer.Restart();
            }

        }



        private async static void SendPing()
        {
            if (!await CommandV2.SendPNG())
            {
                CancelPing();
                await Base.BleDisconnectDevice();
                await Application.Current.MainPage.DisplayAlert("Lost Connection",
                    "Connection to the Device has been Lost", "OK");
            }
        }

        private static void CancelPing()
        {
            if (PNGTimer != null)
            {
                PNGTimer.Stop();
                PNGTimer = null;
            }
        }

        public async static void SendFailed()
        {
            // Stops pinging first. If the link is already disconnected nothing more happens, and
            // errors from the disconnect or the alert are ignored.
            CancelPing();
            if (Base.ConnectState == BleConnectState.Disconnected)
                return;

            try
            {
                await Base.BleDisconnectDevice();
                await Application.Current.MainPage.DisplayAlert("Lost Connection",
                    "Connection to the Device has been Lost", "OK");
            }
            catch (Exception)
            {
            }

        }

        private static void ConnectedDevice_StateChanged(object sender, BleConnectState e)
        {

            switch (e)
            {
                case BleConnectState.Disconnected:
                    CancelPing();
                    // Detaching here undoes the subscription Init made when it created the timer.
                    Base.ConnectStateChanged -= ConnectedDevice_StateChanged;
                    break;
                case BleConnectState.Connected:
                    break;
                case BleConnectState.NotConnected:
                    break;
                case BleConnectState.Connecting:
                    break;
                case BleConnectState.Disconnecting:
                    break;
                default:
                    break;
            }

        }
    }

}
