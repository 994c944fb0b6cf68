/*
 * Watches Bluetooth state through BleState and shows one shared EnableBLE page as a modal while
 * Bluetooth is off. BleStateWatcher subscribes to state changes, and on Android it also checks the
 * state after a 1.5 second delay. BLEStateIsOff pushes the page only if it is not already modal,
 * and BLEStateIsOn pops the top modal while it is.
 */
using System;

using Valbedor.BLE;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    public static class EnableBLEViewModel
    {
        public static bool bleOff = false;
        static bool s;
        public static async void BleStateWatcher()
        {
            bleOff = false;
            BleState.BLEStatusInit();
            BleState.BleStateEvent += BleState_Change;

            if(Device.RuntimePlatform == "Android")
            {
                await System.Threading.Tasks.Task.Delay(1500);
                s = await BleState.CheckBLEState();
                if (!s)
                {
                    BLEStateIsOff();
                }
            }
        }

        static void BleState_Change(object sender, bool e)
        {
            if (!e)
            {
                BLEStateIsOff();
            }
            if (e)
            {
                BLEStateIsOn();
            }
        }

        public static void BLEStateIsOn()
        {
            // Checked when the pop runs, so a second "on" queued before it pops nothing more.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (page.IsModal())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
            });
        }

        /// <summary>
        /// A single instance is reused, which lets IsModal find it on the modal stack.
        /// </summary>
        static Page page = new EnableBLE();
        public static void BLEStateIsOff()
        {
            if (!page.IsModal())
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await Application.Current.MainPage.Navigation.PushModalAsync(page);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
