/*
 * Runs a wizard page of three accordion sections: tapping a section scrolls it into view and then
 * starts that section's connection animation. While a binding context is set,
 * OnBindingContextChanged subscribes the tap handler. The handler matches the tapped ID, calls
 * AnimateView to scroll, then plays the matching animation. Grid_Scrolled separately shows or
 * hides a scroll prompt based on the scroll offset.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardConnections : ContentView
    {
        public WizardConnections()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The tap handler is attached once while a binding context is set and detached when it
            // is cleared.
            if (BindingContext != null)
            {
                // Removing before adding means repeated non-null context changes can't subscribe
                // the handler twice, which would run the scroll and animation twice per tap.
                AccordionSectionView.TappedEvent -= AccordionSectionView_TappedEvent;
                AccordionSectionView.TappedEvent += AccordionSectionView_TappedEvent;
            }
            else
            {
                AccordionSectionView.TappedEvent -= AccordionSectionView_TappedEvent;
            }
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == "Wizard_Position" )
            {
                var index = ((WizardViewModel)BindingContext).Wizard_Position;
            }
        }

        /// <summary>
        /// e is the tapped section's ID, and an ID matching none of the three sections does
        /// nothing. Each branch awaits the scroll, pauses another 500 ms, then plays the animation
        /// only if IsAnimated is false.
        /// </summary>
        private async void AccordionSectionView_TappedEvent(object sender, string e)
        {
            if ( e == accordionValbedorDSP.ID )
            {
                await AnimateView((AccordionSectionView)accordionValbedorDSP);
                await Task.Delay(500);
                if ( ((ConnectionsValbedorDSP)ValbedorDSP).IsAnimated == false )
                {
                    ((ConnectionsValbedorDSP)ValbedorDSP).AnimationValbedorDSP.Play();
                }
            }
            else if( e == accordionValbedorController.ID)
            {
                await AnimateView((AccordionSectionView)accordionValbedorController);
                await Task.Delay(500);
                if (((ConnectionsValbedorController)ValbedorController).IsAnimated == false)
                {
                    ((ConnectionsValbedorController)ValbedorController).AnimationValbedorController.Play();
                }
            }
            else if (e == accordionValbedorCoax.ID)
            {
                await AnimateView((AccordionSectionView)accordionValbedorCoax);
                await Task.Delay(500);
                if (((ConnectionsNonValbedor)ValbedorCoax).IsAnimated == false)
                {
                    ((ConnectionsNonValbedor)ValbedorCoax).AnimationValbedorCoax.Play();
                }
            }
        }

        private async Task AnimateView(AccordionSectionView item)
        {
            // With the caller's extra pause, a tap reaches its animation about one second after
            // the scroll request starts.
            await Task.Delay(500);
            await this.connectionsScrollView.ScrollToAsync(item, ScrollToPosition.Center, true);
        }

        private void Grid_Scrolled(object sender, ScrolledEventArgs e)
        {
            // one is the largest possible ScrollY. With content 1000 and view 600, one is 400;
            // ScrollY 360 shows the prompt (400 > 392), and ScrollY 370 hides it (400 > 402 is
            // false).
            var one = connectionsScrollView.ContentSize.Height - connectionsScrollView.Height;
            var two = 32;
            ScrollPrompt.IsVisible = one > e.ScrollY + two;
        }
    }
}
