using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.BLE.Abstractions.Contracts;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourceControl : ContentView
    {
        public SourceControl()
        {
            InitializeComponent();
        }
    }
}
