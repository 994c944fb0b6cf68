/*
 * Runs a callback once after a fixed delay through Xamarin.Forms' Device.StartTimer, using
 * cancellation in place of a native stop. Start captures the current token source. Stop swaps in a
 * fresh source and cancels the old one, so a countdown already running skips its callback while
 * the next Start gets an uncancelled source.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace Valbedor.BLE
{
    public class Timer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;

        private CancellationTokenSource cancellation;

        public Timer(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
            this.cancellation = new CancellationTokenSource();
        }

        public void Start()
        {
            CancellationTokenSource cts = this.cancellation; // safe copy
            Device.StartTimer(timespan,
                () =>
                {
                    if (cts.IsCancellationRequested) return false;

                    this.callback.Invoke();

                    return false; // or true for periodic behavior
                });
        }

        public void Stop()
        {
            Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
        }

        public void Restart()
        {
            this.Stop();
            this.Start();
        }
    }
}
