/*
 * Xamarin.Forms view whose content is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RestoreSetingsPanel : ContentView
	{
        public RestoreSetingsPanel ()
		{
			// Builds the XAML-defined content, which must exist before anything uses it.
			InitializeComponent ();
		}
	}
}
