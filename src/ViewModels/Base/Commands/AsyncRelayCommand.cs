/*
 * Wraps a Task-returning delegate and an optional predicate as a command; the command parameter is
 * ignored both when checking and when executing.
 */
using System;
using System.Threading.Tasks;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public class AsyncRelayCommand : AsyncCommandBase
    {
        private readonly Func<Task> _executeAction;
        private readonly Func<bool> _canExecute;

        public AsyncRelayCommand(Func<Task> executeAction, Func<bool> canExecute = null)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        protected override bool GetCanExecute(object parameter)
        {
            // With no predicate the command always reports it can run.
            return (_canExecute != null) ? _canExecute() : true;
        }

        public override Task ExecuteAsync(object parameter)
        {
            // Returns the delegate's own task, so callers awaiting ExecuteAsync see when it
            // finishes.
            return _executeAction();
        }
    }
}
