using BLE.Client.Extensions;

using Plugin.BLE.Abstractions.Contracts;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valbedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SourceConfiguration : ContentPage
    {
        public SourceConfiguration()
        {
            InitializeComponent();
        }
    }
}
