/*
 * A Xamarin.Forms content view whose layout comes from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    public partial class BluetoothPanel : ContentView
    {
        public BluetoothPanel()
        {
            // Builds the XAML-declared children; without this the view is empty.
            InitializeComponent();
        }
    }
}
