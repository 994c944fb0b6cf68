/*
 * Edits static IP settings for either the Ethernet (LAN) or Wi-Fi (WAN) network, with one set of
 * five address validators per network. Whenever any validator changes, the page raises a change
 * for CanSet, which reads only the set for the network shown. Each entry keeps its text at focus
 * and puts it back unless Return was pressed before it lost focus. While the page is shown on iOS
 * the status bar is dark; Exit pops the modal page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Valbedor.BLE;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StaticIP : ContentPage
    {
        Entry entry;
        bool isCompleted;
        /// <summary>
        /// Text an entry held when it gained focus; the value restored if editing is left without
        /// Return.
        /// </summary>
        string oldValue = "";

        public StaticIP()
        {
            InitializeComponent();
            foreach (var validator in LANValidators.Concat(WANValidators))
            {
                // Both sets are wired, because which set CanSet reads is decided only when CanSet
                // is read.
                validator.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(CanSet));
            }
        }

        /// <summary>
        /// A new array is built on each read, so these arrays hold no state.
        /// </summary>
        IPAddressValidatorBehaviour[] LANValidators => new[] { LAN_IPAddressValidation, LAN_SubnetValidation, LAN_GatewayValidation, LAN_DNS1Validation, LAN_DNS2Validation };
        IPAddressValidatorBehaviour[] WANValidators => new[] { IPAddressValidation, SubnetValidation, GatewayValidation, DNS1Validation, DNS2Validation };

        /// <summary>
        /// SET is enabled only while every address of the network shown (Ethernet or Wi-Fi) is valid.
        /// </summary>
        public bool CanSet => (NetworkModel.Instance.IsEthernet ? LANValidators : WANValidators).All(v => v.IsValid);

        protected override void OnAppearing()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                Xamarin.Forms.DependencyService.Get<IStatusBarStyleManager>().SetDarkTheme();
            }
            TitleAnimation();
        }

        protected override void OnDisappearing()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                Xamarin.Forms.DependencyService.Get<IStatusBarStyleManager>().SetLightTheme();
            }
        }

        async void TitleAnimation()
        {
            await Task.WhenAll(
                PageTitle.FadeTo(1, 250, Easing.Linear),
                PageTitle.TranslateTo(0, 0, 300, null)
            );
        }

        /// <summary>
        /// The method runs when the user finishes the configuration, and closes the page
        /// </summary>
        async void Exit(object sender, EventArgs e)
        {
            BindingContext = null;
            await Application.Current.MainPage.Navigation.PopModalAsync();
            
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            TopImage.HeightRequest = Valbedor.Utils.GetHeight(Height);

        }

        void Entry_Focused(object sender, FocusEventArgs e)
        {
            // Handlers are attached on each focus and detached on unfocus, so an entry holds at
            // most one pair between the two.
            entry = (Entry)sender;
            oldValue = entry.Text;
            isCompleted = false;
            entry.Completed += Entry_Completed;
            entry.Unfocused += Entry_Unfocused;
        }

        void Entry_Completed(object sender, EventArgs e)
        {
            isCompleted = true;
        }

        async void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Another entry can take focus during the wait, so this entry and its value are kept.
            var entry = (Entry)sender;
            var oldValue = this.oldValue;
            // The wait gives a Completed event raised at about the same time a chance to set
            // isCompleted before the check.
            await Task.Delay(100);
            if (!isCompleted)
            {
                entry.Text = oldValue;
            }
            
            entry.Completed -= Entry_Completed;
            entry.Unfocused -= Entry_Unfocused;
        }
    }
}
