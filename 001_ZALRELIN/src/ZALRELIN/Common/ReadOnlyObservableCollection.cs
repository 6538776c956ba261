/*
 * Wraps an ObservableCollection<T> as a read-only list that still reports changes. The constructor
 * subscribes to the wrapped list's CollectionChanged and PropertyChanged events. Each notification
 * passes through a private handler to a virtual On method, which re-raises it to this wrapper's
 * own subscribers. The events are public only through the two interfaces, while derived classes
 * reach them through the protected events and can override the On methods.
 */
namespace ZALRELIN.Common {
    using System;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
    using System.ComponentModel;

    [Serializable]
    public class ReadOnlyObservableCollection<T> : ReadOnlyCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged {
        /// <summary>
        /// The handler fields are excluded from serialization, so subscribers are not written out
        /// with the list.
        /// </summary>
        [NonSerialized]
        private NotifyCollectionChangedEventHandler collectionChanged;
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Items is the wrapped list, and the casts hold because only an ObservableCollection is
        /// accepted. Through these handlers the wrapped list keeps a reference to this wrapper.
        /// </summary>
        public ReadOnlyObservableCollection (ObservableCollection<T> list) : base (list) {
            ((INotifyCollectionChanged) Items).CollectionChanged += new NotifyCollectionChangedEventHandler (HandleCollectionChanged);
            ((INotifyPropertyChanged) Items).PropertyChanged += new PropertyChangedEventHandler (HandlePropertyChanged);
        }

        protected event NotifyCollectionChangedEventHandler CollectionChanged {
            add { collectionChanged += value; }
            remove { collectionChanged -= value; }
        }

        protected event PropertyChangedEventHandler PropertyChanged {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        // explicit interface implementation required: 
        // prevent derived classes from reimplementing base interface
        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged {
            add { this.CollectionChanged += value; }
            remove { this.CollectionChanged -= value; }
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
            add { this.PropertyChanged += value; }
            remove { this.PropertyChanged -= value; }
        }

        private void HandleCollectionChanged (object sender, NotifyCollectionChangedEventArgs e) {
            OnCollectionChanged (e);
        }

        private void HandlePropertyChanged (object sender, PropertyChangedEventArgs e) {
            OnPropertyChanged (e);
        }

        protected virtual void OnCollectionChanged (NotifyCollectionChangedEventArgs args) {
            if (collectionChanged != null) {
                // The wrapper, not the writable inner list, is passed as the sender.
                collectionChanged (this, args);
            }
        }

        protected virtual void OnPropertyChanged (PropertyChangedEventArgs args) {
            if (propertyChanged != null) {
                propertyChanged (this, args);
            }
        }
    }
}
