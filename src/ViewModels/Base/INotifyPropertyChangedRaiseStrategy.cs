/*
 * Declares a strategy for invoking a PropertyChanged handler with its sender and event arguments.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace PriraRa.Installer.ViewModels.Base
{
    public interface INotifyPropertyChangedRaiseStrategy
    {
        void Raise(PropertyChangedEventHandler handler, INotifyPropertyChanged obj, PropertyChangedEventArgs args);
    }
}
