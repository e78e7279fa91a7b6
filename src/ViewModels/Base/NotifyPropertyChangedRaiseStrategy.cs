/*
 * Holds the one raise strategy that NotificationObject uses; it starts as the direct strategy, and
 * only this class can replace it.
 */
namespace PriraRa.Installer.ViewModels.Base
{
    public static class NotifyPropertyChangedRaiseStrategy
    {
        public static INotifyPropertyChangedRaiseStrategy Instance { get; private set; } =
            new DirectNotifyPropertyChangedRaiseStrategy();
    }
}
