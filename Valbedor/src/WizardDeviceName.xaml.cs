using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardDeviceName : ContentView
    {

        Entry entry;
        string oldValue = ""; // initialize oldValue
        bool isCompleted;

        public WizardDeviceName()
        {
            InitializeComponent();
            GridScrollView.ScrollToAsync(0,  5, true);
        }

        private void Grid_Scrolled(object sender, ScrolledEventArgs e)
        {
            var maxY = (GridScrollView.ContentSize.Height - GridScrollView.Height);
            var deltaY = 32;            

            // The bottom gradient shows only while more than 32 units of content remain below the
            // visible area.
            ScrollPrompt.IsVisible = maxY > (e.ScrollY + deltaY);  
        }

        // This is needed because when the keyboard has no 'Completed' button.
        //   the Completed event is not called. It's a weird inconsistency in the Xamarin.forms
        private void Entry_Focused(object sender, FocusEventArgs e)
        {            
            entry = (Entry)sender;

            // Save the value before changing it.
            oldValue = entry.Text;

            isCompleted = false;
            entry.Completed += Entry_Completed;  // Add the completed event
            entry.Unfocused += Entry_Unfocused;  // Add the unfocused event
        }

        private void Entry_Completed(object sender, EventArgs e)
        {
            isCompleted = true;
        }

        private async void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Lets the Completed event, which may arrive just after Unfocused, set isCompleted
            // before the check; without the wait a confirmed edit could be undone.
            await Task.Delay(100);
            if (isCompleted == false)
            {                
                // Leaving the field without confirming restores the text saved on focus.
                entry.Text = oldValue;
            }
            // Handlers are attached on every focus, so they are removed here to keep them from
            // stacking up.
            entry.Completed -= Entry_Completed; // Remove the completed event
            entry.Unfocused -= Entry_Unfocused; // Remove the unfocused event
        }
    }
}
