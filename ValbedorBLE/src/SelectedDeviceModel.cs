/*
 * Holds one shared selection: the selected device string and a fetching flag that starts false,
 * both set through SetProperty. The private constructor leaves the static Instance as the only
 * copy.
 */
namespace Valbedor.BLE
{
    public class SelectedDeviceModel : BaseModel
    {
        static readonly SelectedDeviceModel instance = new SelectedDeviceModel();
        public static SelectedDeviceModel Instance
        {
            get { return instance; }
        }

        SelectedDeviceModel()
        {

        }

        private string selectedDevice;
        public string SelectedDevice
        {
            get { return selectedDevice; }
            set { SetProperty(ref selectedDevice, value); }
        }

        private bool isFetching = false;
        public bool IsFetching
        {
            get { return isFetching; }
            set { SetProperty(ref isFetching, value); }
        }

    }
}
