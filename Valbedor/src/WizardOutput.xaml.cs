/*
 * Shows a scrollable view whose scroll prompt stays visible until the user scrolls within 32 units
 * of the bottom.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardOutput : ContentView
    {
        public WizardOutput()
        {
            InitializeComponent();
            GridScrollView.ScrollToAsync(x: 0, y: 1, animated: true);
        }

        private void Grid_Scrolled(object sender, ScrolledEventArgs e)
        {
            double OverallHeight = GridScrollView.ContentSize.Height - GridScrollView.Height;
            double VisibleRange = 32;

            // Example: content 500 high in a 300-high view leaves 200 to scroll; the prompt hides
            // once ScrollY reaches 168.
            ScrollPrompt.IsVisible = OverallHeight > (e.ScrollY + VisibleRange);
        }
    }
}
