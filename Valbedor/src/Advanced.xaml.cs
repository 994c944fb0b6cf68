/*
 * Builds a settings page with three accordion sections (comms, firmware update, restore settings),
 * each holding a panel created once per page instance. On the first appearance the sections are
 * added, the loading overlay fades out, and the view model fetches settings. While the page is
 * visible it handles the shared static tap event: it matches the tapped section by its ID string
 * and scrolls that section to the top.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Advanced : ContentPage
    {
        /// <summary>
        /// Last section matched by a tap; if an ID matches no section, it keeps its previous value,
        /// which is null before the first match.
        /// </summary>
        AccordionSectionView selectedItem;
        AdvancedViewModel vm = new AdvancedViewModel();
        AccordionSectionView comms = new AccordionSectionView();
        AccordionSectionView firmwareUpdate = new AccordionSectionView();
        AccordionSectionView restoreSettings = new AccordionSectionView();
        ContentView CommsPanel = new CommsPanel();
        ContentView FirmwarePanel = new FirmwarePanel();
        ContentView RestorePanel = new RestoreSetingsPanel();

        public Advanced()
        {
            InitializeComponent();

            this.BindingContext = vm;
        }

        //##############################
        //##### PAGE TRANSITIONING #####
        //##############################
        protected override void OnAppearing()
        {
            // The three section views are added on the first appearance only.
            if (viewLayout.Children.Count == 0)
                AddLayout();
            // The event is static, so it is subscribed only while the page is visible. AddLayout
            // is not awaited, so this runs once AddLayout first yields at its fade.
            AccordionSectionView.TappedEvent += AccordionSectionView_TappedEvent;
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing keeps the static event from holding this page and running its handler
            // after the page is hidden.
            AccordionSectionView.TappedEvent -= AccordionSectionView_TappedEvent;
        }

        
        //###############################
        //##### ADDING SECTONS VIEW #####
        //###############################
        async void AddLayout()
        {
            // Stays true through adding the sections and the fade, and is cleared just before
            // FetchSettings runs.
            BLE.CommandV2.IsGetting = true;

            comms.HeaderText = "COMMS";
            // The tap handler compares these IDs with the event's string argument.
            comms.ID = "adv_0";
            comms.BodyData = CommsPanel;
            viewLayout.Children.Add(comms);

            firmwareUpdate.HeaderText = "FIRMWARE UPDATE";
            firmwareUpdate.ID = "adv_1";
            firmwareUpdate.BodyData = FirmwarePanel;
            viewLayout.Children.Add(firmwareUpdate);

            restoreSettings.HeaderText = "RESTORE SETTINGS";
            restoreSettings.ID = "adv_2";
            restoreSettings.BodyData = RestorePanel;
            viewLayout.Children.Add(restoreSettings);
            
            await pageLoading.FadeTo(0, 700, Easing.CubicInOut);
            await Task.Delay(100);
            // Hiding the faded overlay stops it from taking touches meant for the sections below.
            pageLoading.IsVisible = false;
            BLE.CommandV2.IsGetting = false;

            vm.FetchSettings();
        }

        //######################
        //##### TAPPED!!!! #####
        //######################
        async void AccordionSectionView_TappedEvent(object sender, string e)
        {
            if (e == comms.ID)
            {
                selectedItem = comms;
            }
            else if (e == firmwareUpdate.ID)
            {
                selectedItem = firmwareUpdate;
            }
            else if (e == restoreSettings.ID)
            {
                selectedItem = restoreSettings;
            }

            await Task.Delay(500);
            // Scrolls only after the half-second delay above.
            await mainScrollView.ScrollToAsync(selectedItem, ScrollToPosition.Start, true);
        }
    }
}
