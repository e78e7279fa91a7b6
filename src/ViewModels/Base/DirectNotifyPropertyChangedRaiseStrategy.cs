/*
 * Raises PropertyChanged synchronously on the calling thread by invoking the handler directly, and
 * does nothing when there are no subscribers.
 */
using System.ComponentModel;

namespace PriraRa.Installer.ViewModels.Base
{
    public class DirectNotifyPropertyChangedRaiseStrategy :
        INotifyPropertyChangedRaiseStrategy
    {
        public void Raise(PropertyChangedEventHandler handler,
            INotifyPropertyChanged obj,
            PropertyChangedEventArgs args)
        {
            handler?.Invoke(obj, args);
        }
    }
}
