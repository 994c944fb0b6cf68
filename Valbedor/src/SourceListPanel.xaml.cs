/*
 * Code-behind for a Xamarin.Forms view whose layout is compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourceListPanel : ContentView
	{
		public SourceListPanel ()
		{
			// Builds the XAML-declared children; they don't exist before this call.
			InitializeComponent ();
		}
    }
}
