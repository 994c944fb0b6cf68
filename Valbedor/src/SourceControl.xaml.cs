/*
 * A Xamarin.Forms content view whose layout comes from its compiled XAML, with no added behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourceControl : ContentView
    {
        public SourceControl()
        {
            // Builds the elements declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
