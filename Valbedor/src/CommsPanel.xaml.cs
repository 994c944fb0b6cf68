/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommsPanel : ContentView
    {
        public CommsPanel()
        {
            // Builds the XAML-declared content; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
