/*
 * A content view whose layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToastNotification : ContentView
    {
        public ToastNotification()
        {
            // Loads the layout declared in the XAML into this view.
            InitializeComponent();
		}
	}
}
