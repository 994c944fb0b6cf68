/*
 * Holds bindable state for view models: text labels, busy flags, and the visibility and message
 * values for store, network, update, toast and dim-layer overlays. Most properties store their
 * value through SetProperty from ObservableObject, which is what notifies bindings. The fetching,
 * saving and booting flags instead assign and notify directly. IsBusy and IsNotBusy keep each
 * other as opposites, and LoadAsync and UnloadAsync are no-op hooks that derived types can
 * override.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valbedor
{
    public class BaseViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for IsBusy, kept as the opposite of isNotBusy through the two setters.
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// Backing fields for the flags that are assigned directly and then notified, without going
        /// through SetProperty.
        /// </summary>
        private bool isFetching;
        private bool isSaving;
        private bool isBooting;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        private string title = string.Empty;

        public string Subtitle
        {
            get => subtitle;
            set => SetProperty(ref subtitle, value);
        }
        private string subtitle = string.Empty;

        public string Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }
        private string icon = string.Empty;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // The opposite flag is updated only when SetProperty reports a change. Setting
                // true flips isBusy and then sets IsNotBusy to false. That setter sets IsBusy back
                // to true, finds it unchanged, and the chain stops.
                if (SetProperty(ref isBusy, value))
                {
                    IsNotBusy = !isBusy;
                }
            }
        }

        /// <summary>
        /// Starts as true to match isBusy's default of false, so the pair agree before any setter
        /// runs.
        /// </summary>
        private bool isNotBusy = true;

        public bool IsNotBusy
        {
            get => isNotBusy;
            set
            {
                // Mirrors the IsBusy setter. The change check is what stops the two setters from
                // calling each other without end.
                if (SetProperty(ref isNotBusy, value))
                {
                    IsBusy = !isNotBusy;
                }
            }
        }

        public bool CanLoadMore
        {
            get => canLoadMore;
            set => SetProperty(ref canLoadMore, value);
        }
        /// <summary>
        /// Starts as true, so a fresh view model reports that more items can be loaded until
        /// something sets it to false.
        /// </summary>
        private bool canLoadMore = true;

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }
        private string header = string.Empty;

        public string Footer
        {
            get => footer;
            set => SetProperty(ref footer, value);
        }
        private string footer = string.Empty;

        #region - Visual Interface - 

        public bool IsFetching
        {
            get => isFetching;
            set
            {
                // The value is written and change notification is raised on every assignment, even
                // if the value is the same as before.
                isFetching = value;
                OnPropertyChanged(nameof(IsFetching));
            }
        }

        public bool IsSaving
        {
            get => isSaving;
            set
            {
                isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
            }
        }

        public bool IsBooting
        {
            get => isBooting;
            set
            {
                isBooting = value;
                OnPropertyChanged(nameof(IsBooting));
            }
        }

        public bool StoreNotification_IsVisible
        {
            get => storeNotification_IsVisible;
            set => SetProperty(ref storeNotification_IsVisible, value);
        }
        private bool storeNotification_IsVisible;

        public string StoreNotification_Message
        {
            get => storeNotification_Message;
            set => SetProperty(ref storeNotification_Message, value);
        }
        /// <summary>
        /// Unlike Title, Subtitle and the other header texts, which start as empty strings, the
        /// notification and dim-layer strings start as null.
        /// </summary>
        private string storeNotification_Message;

        public bool StoreNotification_IsSet
        {
            get => storeNotification_IsSet;
            set => SetProperty(ref storeNotification_IsSet, value);
        }
        private bool storeNotification_IsSet;

        public bool NetworkNotification_IsVisible
        {
            get => networkNotification_IsVisible;
            set => SetProperty(ref networkNotification_IsVisible, value);
        }
        private bool networkNotification_IsVisible;

        public bool NetworkNotification_IsConnected
        {
            get => networkNotification_IsConnected;
            set => SetProperty(ref networkNotification_IsConnected, value);
        }
        private bool networkNotification_IsConnected;

        public string NetworkNotification_Message
        {
            get => networkNotification_Message;
            set => SetProperty(ref networkNotification_Message, value);
        }
        private string networkNotification_Message;

        public bool UpdateNotification_IsVisible
        {
            get => updateNotification_IsVisible;
            set => SetProperty(ref updateNotification_IsVisible, value);
        }
        private bool updateNotification_IsVisible;

        public bool ToastNotification_IsVisible
        {
            get => toastNotification_IsVisible;
            set => SetProperty(ref toastNotification_IsVisible, value);
        }
        private bool toastNotification_IsVisible;

        public bool ToastNotification_IsSet
        {
            get => toastNotification_IsSet;
            set => SetProperty(ref toastNotification_IsSet, value);
        }
        private bool toastNotification_IsSet;

        public string ToastNotification_Title
        {
            get => toastNotification_Title;
            set => SetProperty(ref toastNotification_Title, value);
        }
        private string toastNotification_Title;

        public string ToastNotification_Message
        {
            get => toastNotification_Message;
            set => SetProperty(ref toastNotification_Message, value);
        }
        private string toastNotification_Message;

        public bool DimLayer_IsVisible
        {
            get => dimLayer_IsVisible;
            set => SetProperty(ref dimLayer_IsVisible, value);
        }
        private bool dimLayer_IsVisible;

        public string DimLayer_Title
        {
            get => dimLayer_Title;
            set => SetProperty(ref dimLayer_Title, value);
        }
        private string dimLayer_Title;

        #endregion

        /// <summary>
        /// Returns an already completed task, so callers can await it on any view model. Derived
        /// types override it to do their own loading.
        /// </summary>
        public virtual Task LoadAsync() => Task.CompletedTask;
        /// <summary>
        /// Also returns a completed task by default, paired with LoadAsync as the hook for teardown
        /// in derived types.
        /// </summary>
        public virtual Task UnloadAsync() => Task.CompletedTask;
    }
}
