/*
 * Adapts an Action and an optional bool predicate into a command; disposing it drops both
 * delegates.
 */
using System;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public class RelayCommandWithoutInterface : CommandBase<object>
    {
        private Func<bool> _canExecute;
        private Action _execute;

        protected RelayCommandWithoutInterface(Action execute, Func<bool> canExecute = null)
        {
            // A null action throws at construction.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Without a predicate the command is always enabled. CanExecute skips GetCanExecute, and
        /// the add accessor below ignores CanExecuteChanged subscriptions.
        /// </summary>
        protected override bool CanExecuteAlwaysTrue => _canExecute == null;

        public override event EventHandler CanExecuteChanged
        {
            add
            {
                if (!CanExecuteAlwaysTrue)
                    base.CanExecuteChanged += value;
            }
            remove => base.CanExecuteChanged -= value;
        }

        protected override bool CanExecuteImpl()
        {
            // Returns true only when the predicate itself returns true; a predicate cleared by
            // disposal counts as false.
            return !CanExecuteAlwaysTrue ? _canExecute?.Invoke() == true : true;
        }

        protected override void ExecuteImpl()
        {
            // The null check covers an action already cleared by OnDispose.
            _execute?.Invoke();
        }

        protected override void OnDispose()
        {
            // Clearing the delegates releases the objects they capture.
            _canExecute = null;
            _execute = null;

            base.OnDispose();
        }
    }
}
