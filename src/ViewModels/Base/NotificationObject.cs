/*
 * A base class for view models that stores a property's value and raises PropertyChanged through
 * the shared raise strategy, but only when the value actually changes.
 */
using System.ComponentModel;

namespace PriraRa.Installer.ViewModels.Base
{
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            NotifyPropertyChangedRaiseStrategy.Instance.Raise(PropertyChanged, this, e);
        }

        protected void SetProperty<T>(ref T field,
            T value,
            string propertyName = null)
        {
            SetProperty(ref field, value, new PropertyChangedEventArgs(propertyName));
        }

        private void SetProperty<T>(ref T field,
            T value,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // object.Equals is used, so assigning an equal value, or null over null, leaves the
            // field alone and raises no event.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged(propertyChangedEventArgs);
        }
    }
}
