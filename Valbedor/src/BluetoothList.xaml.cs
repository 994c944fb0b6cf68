using System.Collections.Generic;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// This handles the creation of the Bluetooth List. This is a paired list, not a live list. 
    /// </summary>
    public partial class BluetoothList : ContentView
    {
        /// <summary>
        /// ViewModel for this. Used to manage the data on how the VIEW is displayed.
        /// </summary>
        private BluetoothViewModel vm = new BluetoothViewModel();

        /// <summary>
        /// Constructor 
        /// </summary>
        public BluetoothList()
        {
            InitializeComponent();
            // The item template reaches ConnectToPairedToggleCommand through this view's
            // BindingContext, so tapping a device only works once this is set.
            BindingContext = vm;
        }

        /// <summary>
        /// The list stays empty until a caller invokes this.
        /// </summary>
        public void GetPairedDevices()
        {
            vm.GetPairedDevices();
        }
    }
}
