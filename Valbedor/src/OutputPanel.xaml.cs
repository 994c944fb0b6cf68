/*
 * A content view whose contents come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OutputPanel : ContentView
	{
		public OutputPanel ()
		{
			// Builds the XAML-declared elements; without this call the view stays empty.
			InitializeComponent ();
		}
	}
}
