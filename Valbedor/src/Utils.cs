/*
 * Shared helpers: page dimensions captured once, task timeouts, first-letter capitalisation, error
 * alerts shown on the UI thread, and height fractions that depend on whether the device is a
 * tablet.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
    public static class Utils
    {
        /// <summary>
        /// Read from the main page once, when Utils is first used; later size changes are not
        /// reflected here.
        /// </summary>
        public static double ScreenWidth = Application.Current.MainPage.Width;
        public static double ScreenHeight = Application.Current.MainPage.Height;

        public static async Task<T> WithTimeout<T>(this Task<T> task, int timeoutInMilliseconds)
        {
            // Task.Delay yields a plain Task, so the winner is a Task<T> only when the original
            // task finished first. In that case its result is returned; otherwise the method
            // returns default(T), such as null or 0, and the original task keeps running.
            return (await Task.WhenAny(task, Task.Delay(timeoutInMilliseconds)).ConfigureAwait(false) is Task<T>)
            ? task.Result
            : default(T);
        }

        public static Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            return task.WithTimeout((int)timeout.TotalMilliseconds);
        }


        public static string UppercaseFirst(string s)
        {
            // Null or empty input yields an empty string, and "abc" becomes "Abc".
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            return char.ToUpper(s[0]) + s.Substring(1);
        }

        public static void StoreError()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Store Error", "Store response return an error", "OK");
            });

        }
        public static void CommandError()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Command Error", "Command response return an error", "OK");
            });

        }

        public static double GetHeight(double height)
        {
            double newHeigh;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Tablets get 30% of the given height and other devices 40%; for 800 that is 240
                // or 320.
                newHeigh = height / 100 * 30;
            }
            else
            {
                newHeigh = height / 100 * 40;
            }
            return newHeigh;
        }

        public static double GetHeightMain(double height)
        {
            double newHeigh;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Tablets get 40% and other devices 45%; for 800 that is 320 or 360.
                newHeigh = height / 100 * 40;
            }
            else
            {
                newHeigh = height / 100 * 45;
            }
            return newHeigh;
        }

    }



}
