/*
 * Drives a WPS pairing screen from two shared models. A NetworkModel WPSState of "start" starts a
 * 62-second progress run, and "end" picks a result code from how long the run lasted.
 * DeviceStatusModel's IsBooting turning false closes the modal once the device is back up. Both
 * ways of closing the screen call Unsubscribe first, so the singletons stop calling these
 * handlers.
 */
using System;
using Valbedor.BLE;
using Xamarin.Forms;

namespace Valbedor
{
    public class WPSEnabledViewModel : BaseViewModel
    {
        /// <summary>
        /// Seconds counted by the timer. WPSEnd also overwrites it to end the run. MaxSeconds is
        /// both the run length and the divisor for WpsProgress.
        /// </summary>
        float SecondsElapsed;
        float wpsProgress;
        float MaxSeconds = 62;
        string wpsState;
        string wpsStatus;

        public float WpsProgress { get => wpsProgress; set => SetProperty(ref wpsProgress, value); }
        public string WpsState { get => wpsState; set => SetProperty(ref wpsState, value); }
        public string WpsStatus { get => wpsStatus; set => SetProperty(ref wpsStatus, value); }

        //Bindable commands
        public System.Windows.Input.ICommand EnableWPSCommand { get; set; }
        public System.Windows.Input.ICommand CancelWPSCommand { get; set; }

        public WPSEnabledViewModel()
        {
            //Reset State to 0 in case users goes in and out of the WPS screen.
            WpsState = "0";

            EnableWPSCommand = new Command(EnableWPS);
            CancelWPSCommand = new Command(CancelWPS);

            DeviceStatusModel.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DeviceStatus_PropertyChanged);
            NetworkModel.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NetworkModel_PropertyChanged);
        }

        /// <summary>
        /// Marks discovery as running, waits two seconds, then starts the one-second timer. It is
        /// async void, so the event handler does not wait for the delay.
        /// </summary>
        async void WPSInit()
        {
            WpsState = "1";
            WpsStatus = "WPS DISCOVERY ENABLED";
            await System.Threading.Tasks.Task.Delay(2000);
            WpsProgressTimer();
        }

        void DeviceStatus_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only the change to IsBooting false acts; a change to true is ignored.
                case "IsBooting":
                    //We need to wait for the device to reboot after enabling WPS.
                    if (!(sender as DeviceStatusModel).IsBooting)
                    {
                        ExitWPSMode();
                    }
                    break;
            }
        }

        void NetworkModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WPSState":
                    if ((sender as NetworkModel).WPSState == "start")
                    {
                        WPSInit();
                    }
                    else if ((sender as NetworkModel).WPSState == "end")
                    {
                        WPSEnd();
                    }
                    break;
            }
        }

        //Advances the WPS progress once per second
        public void WpsProgressTimer()
        {
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                // The tick keeps running while SecondsElapsed <= 62, so the last counted tick goes
                // from 62 to 63. That gives 63/62, which is clamped to 1.0, and the next tick
                // returns false, which stops the Xamarin.Forms timer.
                if (SecondsElapsed <= MaxSeconds)
                {
                    SecondsElapsed++;

                    double progress = SecondsElapsed / MaxSeconds;
                    if (progress > 1.0)
                    {
                        progress = 1.0;
                    }
                    WpsProgress = (float)progress;

                    return true;
                }

                return false;
            });
        }

        void WPSEnd()
        {
            // Under 10 s gives "3", from 10 up to 62 s gives "2", and 62 s or more gives "3". For
            // example, 30 s elapsed sets WpsState to "2".
            if (SecondsElapsed < 10)
            {
                WpsState = "3";

            }
            else
            {
                if (SecondsElapsed < MaxSeconds)
                {
                    WpsState = "2";

                }
                else
                {
                    WpsState = "3";
                }
            }

            WpsProgress = 1.0F;
            WpsStatus = "EXITING WPS DISCOVERY";

            // Setting the count to 62 ends a running timer: the next tick takes it to 63, and the
            // one after returns false.
            SecondsElapsed = MaxSeconds;
        }

        async void EnableWPS()
        {
            // A false result is only recorded through Utils.StoreError; the screen stays as it is.
            if (!await NetworkModel.Instance.EnableWPS())
            {
                Utils.StoreError();

            };
        }

        async void ExitWPSMode()
        {

            // Short pause before unsubscribing and closing the modal. Navigation is posted to the
            // main thread because this runs from a model event handler.
            await System.Threading.Tasks.Task.Delay(400);
            Unsubscribe();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            });
        }

        void CancelWPS()
        {
            Unsubscribe();

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            });
        }

        public void Unsubscribe()
        {
            DeviceStatusModel.Instance.PropertyChanged -= DeviceStatus_PropertyChanged;
            NetworkModel.Instance.PropertyChanged -= NetworkModel_PropertyChanged;
        }
    }
}
