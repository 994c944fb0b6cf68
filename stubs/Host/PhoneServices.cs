// Stand-in for the phone's own side of the app (the host): the platform interfaces the app resolves
// through DependencyService, and the phone's answer to alerts and action sheets. Each alert and
// answer is printed, and kept for whoever drives the app.
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valbedor.Host
{
    public static class PhoneServices
    {
        /// <summary>How the user answers an alert; by default they accept it.</summary>
        public static Func<AlertArguments, bool> AnswerAlert { get; set; } = alert => alert.Accept != null;

        /// <summary>How the user answers an action sheet; by default they cancel it.</summary>
        public static Func<ActionSheetArguments, string> AnswerActionSheet { get; set; } = sheet => sheet.Cancel;

        /// <summary>Every alert and action sheet title shown, oldest first.</summary>
        public static List<string> Alerts { get; } = new List<string>();

        private static readonly object subscriber = new object();

        /// <summary>
        /// Registers the services and starts answering dialogs, once.
        /// </summary>
        public static void Register()
        {
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDependencyDeviceName, DeviceName>();
            DependencyService.Register<IDependencyVersionNumber, VersionNumber>();
            DependencyService.Register<IDependencyIsAppInstalled, InstalledApps>();

            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
            {
                bool answer = AnswerAlert(alert);
                Show($"Alert: {alert.Title}: {alert.Message} -> {(answer ? alert.Accept : alert.Cancel)}");
                alert.SetResult(answer);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                string answer = AnswerActionSheet(sheet);
                Show($"Action sheet: {sheet.Title}: {string.Join(" / ", sheet.Buttons)} -> {answer}");
                sheet.SetResult(answer);
            });
        }

        private static void Show(string line)
        {
            lock (Alerts)
            {
                Alerts.Add(line);
            }
            Console.WriteLine(line);
        }

        /// <summary>
        /// The phone's own resources: none beyond the app's.
        /// </summary>
        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// The name this phone shows to other Bluetooth devices: the machine's name.
        /// </summary>
        private class DeviceName : IDependencyDeviceName
        {
            public string GetDeviceName() => Environment.MachineName;
        }

        /// <summary>
        /// The app's version and build, from its assembly.
        /// </summary>
        private class VersionNumber : IDependencyVersionNumber
        {
            private static Version Version => typeof(App).Assembly.GetName().Version;
            public string GetVersionNumber() => $"{Version.Major}.{Version.Minor}.{Version.Build}";
            public string GetBuildNumber() => Version.Revision.ToString();
        }

        /// <summary>
        /// No streaming app is installed on this phone.
        /// </summary>
        private class InstalledApps : IDependencyIsAppInstalled
        {
            public bool IsSpotifyAppInstalled() => false;
            public bool IsRoonAppInstalled() => false;
            public void OpenRoon() => throw new InvalidOperationException("Roon is not installed");
        }
    }
}
