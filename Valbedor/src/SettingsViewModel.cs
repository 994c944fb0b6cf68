/*
 * Backs the settings page. It builds a version-and-build string and checks whether the streaming
 * app is installed, both through Xamarin dependency services. Its commands open web pages, the
 * store listing or the streaming app itself, or close the modal.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valbedor
{
    public class SettingsViewModel : BaseViewModel
    {
        private bool spotifyInstalled;
        public bool SpotifyInstalled
        {
            get { return spotifyInstalled; }
            set { SetProperty(ref spotifyInstalled, value); }
        }

        private string versionBuild;
        public string VersionBuild
        {
            get { return versionBuild; }
            set { SetProperty(ref versionBuild, value); }
        }

        public ICommand ProductSupportCommand { get; set; }
        public ICommand GetSpotifyFreeCommand { get; set; }
        public ICommand OpenSpotifyCommand { get; set; }
        public ICommand SpotifyLearnMoreCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public SettingsViewModel() : base()
        {
            ProductSupportCommand = new Command(ShowProductSupport);
            GetSpotifyFreeCommand = new Command(GetSpotifyFree);
            OpenSpotifyCommand = new Command(OpenSpotify);
            SpotifyLearnMoreCommand = new Command(SpotifyLearnMore);
            ExitCommand = new Command(Exit);

            // Both numbers come from the same dependency service. Example: version 1.4 and build
            // 37 give "1.4 Build: 37".
            VersionBuild = $"{DependencyService.Get<IDependencyVersionNumber>().GetVersionNumber()} Build: {DependencyService.Get<IDependencyVersionNumber>().GetBuildNumber()}";
            // Any exception from the installed-app check is swallowed, leaving SpotifyInstalled
            // false.
            try
            {
                SpotifyInstalled = DependencyService.Get<IDependencyIsAppInstalled>().IsSpotifyAppInstalled();
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Opens the app through its URI scheme, which has a different form on iOS and Android.
        /// Other platforms do nothing, and any failure to open is swallowed.
        /// </summary>
        private void OpenSpotify()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.OpenUri(new Uri("spotify://"));
                }

                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.OpenUri(new Uri("spotify:open"));
                }
            }
            catch (Exception){ }
        }
        /// <summary>
        /// Opens the store listing for the current platform: a web store link on iOS and a market
        /// URI on Android.
        /// </summary>
        private void GetSpotifyFree()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.OpenUri(new Uri("https://itunes.apple.com/app/spotify-music/id324684580"));
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.OpenUri(new Uri("market://details?id=com.spotify.music"));
                }
            }
            catch (Exception) { }
        }
        private void ShowProductSupport()
        {
            try
            {
                Device.OpenUri(new Uri("https://www.vendor.example/en/product-support/"));
            }
            catch (Exception){ }
        }
        private void SpotifyLearnMore()
        {
            try
            {
                Device.OpenUri(new Uri("http://www.spotify.com/connect"));
            }
            catch (Exception){ }
        }

        /// <summary>
        /// Pops the modal that this page was pushed as.
        /// </summary>
        private async void Exit()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
