/*
 * Exposes the shared SelectedDeviceModel instance to the view and listens to its PropertyChanged
 * event. When SelectedDevice or IsFetching changes, the value is copied from the sender into the
 * bound model; every other property name is ignored.
 */
using System;
using Xamarin.Forms;
using Valbedor.BLE;

namespace Valbedor
{
    public class SelectedDeviceViewModel : BaseViewModel
    {
        // Model
        private SelectedDeviceModel selectedDeviceModel;
        public SelectedDeviceModel SelectedDeviceModel
        {
            get { return selectedDeviceModel; }
            set
            {
                selectedDeviceModel = value;
                OnPropertyChanged("SelectedDeviceModel");
            }
        }

        public SelectedDeviceViewModel() : base()
        {
            SelectedDeviceModel = SelectedDeviceModel.Instance; ;
            // Nothing in this class removes the handler, so it stays attached to the shared
            // instance.
            SelectedDeviceModel.Instance.PropertyChanged += SelectedDevieModel_PropertyChanged;
        }
        private void SelectedDevieModel_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedDevice":
                    SelectedDeviceModel.SelectedDevice = (sender as SelectedDeviceModel).SelectedDevice;
                    break;
                case "IsFetching":
                    SelectedDeviceModel.IsFetching = (sender as SelectedDeviceModel).IsFetching;
                    break;
                default:
                    break;
            }
        }
    }
}
