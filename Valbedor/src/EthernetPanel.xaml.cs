/*
 * Xamarin.Forms view whose content is built from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EthernetPanel : ContentView
    {
        public EthernetPanel()
        {
            // Creates the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
