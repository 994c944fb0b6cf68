// Stand-in for the phone (the host): does what a phone does for the app. It sets the platform up,
// creates the app's own App, shows its main page on a phone-sized screen and lets it run, printing
// each page shown, pushed or popped and each alert. "dotnet run --project stubs/Host" starts it;
// it runs until stopped.
using System;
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
                App.ModalPushed += (s, e) => Show("Modal shown", e.Modal);
                App.ModalPopped += (s, e) => Console.WriteLine("Modal closed: " + e.Modal.GetType().Name);
                var navigation = (NavigationPage)App.MainPage;
                navigation.Pushed += (s, e) => Show("Pushed", e.Page);
                navigation.Popped += (s, e) => Console.WriteLine("Popped: " + e.Page.GetType().Name);
                navigation.PoppedToRoot += (s, e) => Console.WriteLine("Popped to root: " + navigation.CurrentPage.GetType().Name);
                ((IVisualElementController)navigation).IsPlatformEnabled = true;
                navigation.Layout(Screen);
                App.SendStart();
                ((IPageController)navigation).SendAppearing();
                Console.WriteLine("Shown: " + navigation.CurrentPage.GetType().Name);
                started.SetResult(App);
            }, null);
            return started.Task;
        }

        private static void Show(string what, Page page)
        {
            ((IVisualElementController)page).IsPlatformEnabled = true;
            page.Layout(Screen);
            Console.WriteLine(what + ": " + page.GetType().Name);
            if (page is FlyoutPage main)
            {
                main.Detail.Layout(Screen);
                main.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(FlyoutPage.Detail))
                    {
                        main.Detail.Layout(Screen);
                        Console.WriteLine("Shown: " + main.Detail.GetType().Name);
                    }
                };
            }
        }
    }
}
