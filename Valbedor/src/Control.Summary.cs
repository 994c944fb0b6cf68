using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// This is the code behind class for the Control View
    /// </summary>
    public partial class Control : ContentPage
    {
    }
}
