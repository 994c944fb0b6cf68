/*
 * A Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourcePanel : ContentView
    {
        public SourcePanel()
        {
            // Builds the child views that the XAML declares.
            InitializeComponent();
        }
    }
}
