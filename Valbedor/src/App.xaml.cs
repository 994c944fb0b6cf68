using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    /// <summary>
    /// The app the phone starts: Discovery is the root of the navigation, and the Bluetooth
    /// watcher brings up EnableBLE whenever the radio is off.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new Discovery());
        }

        protected override void OnStart()
        {
            EnableBLEViewModel.BleStateWatcher();
        }
    }
}
