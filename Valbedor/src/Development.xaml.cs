/*
 * Code-behind for a Xamarin.Forms page that exposes its XAML list view and binds to shared global
 * resources whenever shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Development : ContentPage
    {
        public ListView LogView => logView;

        public Development()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            // Set again on each appearance, so bindings use whatever instance is current then.
            BindingContext = GlobalResources.Current;
        }

        protected override void OnDisappearing()
        {
        }
    }
}
