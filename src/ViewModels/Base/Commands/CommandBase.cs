/*
 * Base for synchronous commands that take no parameter: subclasses implement ExecuteImpl and may
 * override CanExecuteImpl, and the object parameter is discarded.
 */
namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public abstract class CommandBase<T> : CommandCanExecuteBase, IExtendedCommand
    {
        protected sealed override bool GetCanExecute(object parameter)
        {
            return CanExecuteImpl();
        }

        protected abstract void ExecuteImpl();

        public void Execute(object parameter)
        {
            // After Dispose, Execute silently does nothing.
            if (!IsDisposed)
                ExecuteImpl();
        }

        protected virtual bool CanExecuteImpl()
        {
            return true;
        }
    }
}
