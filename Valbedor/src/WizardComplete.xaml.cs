/*
 * Final wizard step view that scrolls to an accordion section when it is tapped, starts the
 * Bluetooth pairing animation for the Bluetooth section, and shows a scroll prompt while content
 * remains below.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardComplete : ContentView
    {
        public WizardComplete()
        {
            InitializeComponent();

            GridScrollView.ScrollToAsync(0, 1, true);

            // TappedEvent is reached through the type, so taps on any AccordionSectionView arrive
            // here with the tapped section's ID.
            AccordionSectionView.TappedEvent += AccordionSectionView_TappedEvent;
        }

        async void AccordionSectionView_TappedEvent(object sender, string e)
        {
            if (e == completeBluetoothDevice.ID)
            {
                await AnimateView(completeBluetoothDevice);
                await Task.Delay(500);

                // The pairing animation only starts when it is not already playing.
                if (PairBluetooth.IsAnimated) return;

                PairBluetooth.AnimationBluetoothPair.Play();
            }
            else if (e == completePlayAudio.ID)
            {
                await AnimateView(completePlayAudio);
                await Task.Delay(500);
            }
        }

        async Task AnimateView(AccordionSectionView item)
        {
            if (item == null)
                return;

            await Task.Delay(500);

            await GridScrollView.ScrollToAsync(item, ScrollToPosition.Start, true);
        }

        void Grid_Scrolled(object sender, ScrolledEventArgs e)
        {
            // yScroll is the largest scroll offset: content 1000 high in a 600 view gives 400, so
            // the prompt shows while ScrollY is under 368.
            double yScroll = GridScrollView.ContentSize.Height - GridScrollView.Height;
            double _Threshold = 32;
            ScrollPrompt.IsVisible = yScroll > (e.ScrollY + _Threshold);
        }
    }
}
