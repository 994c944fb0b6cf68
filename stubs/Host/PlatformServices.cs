// Stand-in for the phone's platform (the host): what Xamarin.Forms asks of a phone, here with no
// screen. A UI thread that runs what is posted to it in order, timers and an animation ticker on
// that thread, a phone-sized screen, and "Android" as the platform the app runs on.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valbedor.Host
{
    public class PlatformServices : IPlatformServices
    {
        /// <summary>
        /// Sets the platform up once: the UI thread, the services and the screen.
        /// </summary>
        public static void Init()
        {
            if (UiThread != null)
                return;
            UiThread = new UiThread();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
        }

        public static UiThread UiThread { get; private set; }

        public bool IsInvokeRequired => !UiThread.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(_ => action(), null);

        public Ticker CreateTicker() => new UiTicker();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(_ => UiThread.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 24;
                case NamedSize.Title: return 20;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Every address the app asked the phone to open, oldest first.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// The phone's browser or store: the host prints the address it was asked to open.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            OpenedUris.Add(uri);
            Console.WriteLine("Open URI: " + uri);
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Animation frames every 16 ms on the UI thread while any animation runs.
        /// </summary>
        private class UiTicker : Ticker
        {
            private System.Threading.Timer timer;

            protected override void EnableTimer()
            {
                timer = new System.Threading.Timer(_ => UiThread.Post(__ => SendSignals(), null), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// A phone screen of 375 by 667 at a scale of 2.
        /// </summary>
        private class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(750, 1334);
            public override Size ScaledScreenSize => new Size(375, 667);
            public override double ScalingFactor => 2;
        }
    }

    /// <summary>
    /// The phone's UI thread: runs every posted action in order, one at a time.
    /// </summary>
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
        private readonly Thread thread;

        public UiThread()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work.Key(work.Value);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Unhandled on the UI thread: " + e);
                    }
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
                d(state);
            else
                Invoke(() => { d(state); return Task.CompletedTask; }).Wait();
        }

        /// <summary>
        /// Runs an action on the UI thread, as a tap does, and completes when it has.
        /// </summary>
        public Task Invoke(Func<Task> action)
        {
            var done = new TaskCompletionSource<bool>();
            Post(async _ =>
            {
                try
                {
                    await action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }
    }
}
