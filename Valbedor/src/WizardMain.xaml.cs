/*
 * Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardMain : ContentView
    {
        public WizardMain()
        {
            // Creates the XAML-declared child elements, which don't exist before this call.
            InitializeComponent();
        }
    }
}
