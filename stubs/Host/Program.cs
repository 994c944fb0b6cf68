// Stand-in for the phone (the host): does what a phone does for the app. It sets the platform up,
// creates the app's own App, shows its main page on a phone-sized screen and lets it run, printing
// each page shown, pushed or popped and each alert. "dotnet run --project stubs/Host" starts it;
// it runs until stopped.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor.Host
{
    public static class Program
    {
        /// <summary>The phone's screen, in the units the app lays out in.</summary>
        public static readonly Rectangle Screen = new Rectangle(0, 0, 375, 667);

        public static App App { get; private set; }

        public static void Main(string[] args)
        {
            Start().Wait();
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts the app on the UI thread as a phone does, and completes once it shows.
        /// </summary>
        public static Task<App> Start()
        {
            PlatformServices.Init();
            PhoneServices.Register();
            // The XAML loader must be loaded before DependencyService first looks for services.
            _ = typeof(Xamarin.Forms.Xaml.Extensions).Assembly;
            var started = new TaskCompletionSource<App>();
            PlatformServices.UiThread.Post(_ =>
            {
                App = new App();
                var navigation = (NavigationPage)App.MainPage;
                App.ModalPushed += (s, e) => Shown("Modal shown: " + e.Modal.GetType().Name);
                App.ModalPopped += (s, e) => Shown("Modal closed: " + e.Modal.GetType().Name);
                navigation.Pushed += (s, e) => Shown("Pushed: " + e.Page.GetType().Name);
                navigation.Popped += (s, e) => Shown("Popped: " + e.Page.GetType().Name);
                navigation.PoppedToRoot += (s, e) => Shown("Popped to root");
                ((IVisualElementController)navigation).IsPlatformEnabled = true;
                navigation.Layout(Screen);
                App.SendStart();
                Shown("Started");
                started.SetResult(App);
            }, null);
            return started.Task;
        }

        private static Page[] visible = new Page[0];

        /// <summary>
        /// What a phone's renderer does after each navigation: lays out the page now on screen
        /// (and a main page's detail, with the page its navigation shows), and tells the pages
        /// that left the screen and those that came on it.
        /// </summary>
        private static void Shown(string what)
        {
            Console.WriteLine(what);
            var navigation = (NavigationPage)App.MainPage;
            var top = navigation.Navigation.ModalStack.LastOrDefault() ?? navigation.CurrentPage;
            var now = top is FlyoutPage main
                ? new[] { top, main.Detail, (main.Detail as NavigationPage)?.CurrentPage }.Where(p => p != null).ToArray()
                : new[] { top };
            foreach (var page in visible.Except(now))
            {
                ((IPageController)page).SendDisappearing();
            }
            foreach (var page in now.Except(visible))
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.Layout(Screen);
                ((IPageController)page).SendAppearing();
                if (page is FlyoutPage flyout)
                {
                    flyout.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(FlyoutPage.Detail) && visible.Contains(flyout))
                            Shown("Shown: " + ((flyout.Detail as NavigationPage)?.CurrentPage ?? flyout.Detail).GetType().Name);
                    };
                }
            }
            visible = now;
            Console.WriteLine("On screen: " + string.Join(", ", now.Select(p => p.GetType().Name)));
        }
    }
}
