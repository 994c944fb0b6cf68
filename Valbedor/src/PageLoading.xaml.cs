/*
 * Xamarin.Forms view whose content comes entirely from its compiled XAML, with a public Animation
 * field alongside.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageLoading : ContentView
    {
        public Animation pulseAnimation;

        public PageLoading()
        {
            InitializeComponent();
        }
    }
}
