/*
 * Undoes an edit to an entry unless the user completes it. Focus saves the text and hooks
 * Completed and Unfocused, and unfocus restores that text if Completed never fired, then unhooks
 * both.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IdentificationPanel : ContentView
    {
        Xamarin.Forms.Entry entry;
        private bool isCompleted;
        private string oldValue = "";
        public IdentificationPanel()
        {
            InitializeComponent();
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            entry = (Entry)sender;
            oldValue = entry.Text;
            isCompleted = false;
            entry.Completed += Entry_Completed;
            entry.Unfocused += Entry_Unfocused;
        }

        private void Entry_Completed(object sender, EventArgs e)
        {
            isCompleted = true;
        }

        private async void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Gives a Completed that arrives shortly after Unfocused time to set the flag before
            // the check.
            await Task.Delay(100);
            if(!isCompleted)
            {
                entry.Text = oldValue;
            }
            // Unhooking here keeps the next focus from adding duplicate handlers.
            entry.Completed -= Entry_Completed;
            entry.Unfocused -= Entry_Unfocused;
        }
    }
}
