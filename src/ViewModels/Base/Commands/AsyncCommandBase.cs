using System;
using System.Threading.Tasks;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public abstract class AsyncCommandBase : CommandCanExecuteBase, IExtendedCommand
    {
        /// <summary>
        /// Execute action asyncronous
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public abstract Task ExecuteAsync(object parameter);

        /// <summary>
        /// Synchronous execution part
        /// </summary>
        /// <param name="parameter"></param>
        public async void Execute(object parameter)
        {
            // Exceptions thrown by ExecuteAsync are rethrown on the captured synchronization
            // context, because an async void method has no task for a caller to observe.
            await ExecuteAsync(parameter);
        }
    }
}
