/*
 * Builds a settings page of seven collapsible sections, each holding its own panel, and scrolls to
 * whichever section is tapped. The constructor binds the view model. On the first appearance,
 * AddLayout fills the sections and adds them to the layout. It then fades out the loading overlay
 * and asks the view model to fetch settings. The tap handler listens to a static event only
 * between OnAppearing and OnDisappearing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Valbedor.BLE;


namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Configuration : ContentPage
    {

        #region VARIABLES															//==============VARIABLES==============//

        /// <summary>
        /// Page's binding context; its FetchSettings runs only after every section has been added
        /// and the overlay hidden.
        /// </summary>
        ConfigurationViewModel vm = new ConfigurationViewModel();

        /// <summary>
        /// Section matched by the latest tap; an ID matching no section leaves the previous value
        /// in place.
        /// </summary>
        AccordionSectionView selectedItem;
        /// <summary>
        /// Each section gets a header, ID and panel in AddLayout; the ID is the string the tapped
        /// event reports and the handler compares.
        /// </summary>
        AccordionSectionView identification = new AccordionSectionView();
        AccordionSectionView bluetooth = new AccordionSectionView();
        AccordionSectionView volume = new AccordionSectionView();
        AccordionSectionView sourceConfiguration = new AccordionSectionView();
        AccordionSectionView output = new AccordionSectionView();
        AccordionSectionView wifi = new AccordionSectionView();
        AccordionSectionView ethernet = new AccordionSectionView();

        /// <summary>
        /// Panels are created once with the page and reused as section bodies across appearances.
        /// </summary>
        ContentView IdentificationPanel = new IdentificationPanel();
        ContentView BluetoothPanel = new BluetoothPanel();
        ContentView VolumePanel = new VolumePanel();
        ContentView SourcePanel = new SourcePanel();
        ContentView OutputPanel = new OutputPanel();
        ContentView WiFiPanel = new WiFiPanel();
        ContentView EthernetPanel = new EthernetPanel();

        #endregion

        #region INITIALIZATION														//==============INITIALIZATION==============//

        public Configuration()
        {
            InitializeComponent();
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            // The seven sections are added on the first appearance only, not again on each return
            // to the page.
            if (viewLayout.Children.Count == 0)
                AddLayout();
            // TappedEvent is static, so the page subscribes here and unsubscribes in
            // OnDisappearing. Without removal, the page would handle taps while hidden and stay
            // referenced by the event.
            AccordionSectionView.TappedEvent += AccordionSectionView_TappedEvent;
        }

        protected override void OnDisappearing()
        {
            AccordionSectionView.TappedEvent -= AccordionSectionView_TappedEvent;
        }

        // ADD LAYOUT
        async void AddLayout()
        {
            // IsGetting stays true while sections are built and the overlay fades, and is cleared
            // just before FetchSettings.
            CommandV2.IsGetting = true;

            // Screen order follows the order of Children.Add, not the ID suffix; for example,
            // BLUETOOTH is second on screen but carries config_4.
            identification.HeaderText = "IDENTIFICATION";
            identification.ID = "config_0";
            identification.BodyData = IdentificationPanel;
            viewLayout.Children.Add(identification);

            bluetooth.HeaderText = "BLUETOOTH";
            bluetooth.ID = "config_4";
            bluetooth.BodyData = BluetoothPanel;
            viewLayout.Children.Add(bluetooth);

            volume.HeaderText = "VOLUME";
            volume.ID = "config_2";
            volume.BodyData = VolumePanel;
            viewLayout.Children.Add(volume);

            sourceConfiguration.HeaderText = "SOURCE";
            sourceConfiguration.ID = "config_1";
            sourceConfiguration.BodyData = SourcePanel;
            viewLayout.Children.Add(sourceConfiguration);

            output.HeaderText = "OUTPUT";
            output.ID = "config_3";
            output.BodyData = OutputPanel;
            viewLayout.Children.Add(output);

            wifi.HeaderText = "WI-FI";
            wifi.ID = "config_5";
            wifi.BodyData = WiFiPanel;
            viewLayout.Children.Add(wifi);

            ethernet.HeaderText = "ETHERNET";
            ethernet.ID = "config_6";
            ethernet.BodyData = EthernetPanel;
            viewLayout.Children.Add(ethernet);

            // Fades the overlay to transparent over 700 ms, pauses 100 ms, then hides it so it no
            // longer takes part in layout or input.
            await pageLoading.FadeTo(0, 700, Easing.CubicInOut);

            await Task.Delay(100);

            pageLoading.IsVisible = false;

            CommandV2.IsGetting = false;

            vm.FetchSettings();
        }

        async void AccordionSectionView_TappedEvent(object sender, string e)
        {
            if (e == identification.ID)
            {
                selectedItem = identification;
            }

            else if (e == sourceConfiguration.ID)
            {
                selectedItem = sourceConfiguration;
            }

            else if (e == volume.ID)
            {
                selectedItem = volume;
            }

            else if (e == output.ID)
            {
                selectedItem = output;
            }

            else if (e == bluetooth.ID)
            {
                selectedItem = bluetooth;
            }

            else if (e == wifi.ID)
            {
                selectedItem = wifi;
            }

            else if (e == ethernet.ID)
            {
                selectedItem = ethernet;
            }

            // After mapping the ID to its section, waits half a second, then animates a scroll
            // that puts the section's top at the start of the scroll view.
            await Task.Delay(500);

            await mainScrollView.ScrollToAsync(selectedItem, ScrollToPosition.Start, true);
        }

        #endregion
    }
}
