/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateToast : ContentView
    {
        public UpdateToast()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
