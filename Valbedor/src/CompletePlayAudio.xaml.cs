/*
 * Xamarin.Forms content view that adds no behaviour beyond building its declared layout.
 */
using Xamarin.Forms;

namespace Valbedor
{
    public partial class CompletePlayAudio : ContentView
    {
        public CompletePlayAudio()
        {
            InitializeComponent();
        }
    }
}
