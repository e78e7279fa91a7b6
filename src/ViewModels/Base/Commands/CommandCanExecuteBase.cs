/*
 * Holds the disposal flag and the CanExecuteChanged subscriber list that the command classes
 * share. CanExecute returns false once disposed; otherwise it returns true when
 * CanExecuteAlwaysTrue is set, and only asks GetCanExecute when it is not. Handlers are stored as
 * WeakDelegate wrappers, so WeakDelegateFactory must be initialized before anyone subscribes.
 */
using System;
using System.Collections.Generic;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public abstract class CommandCanExecuteBase : IDisposable
    {
        private readonly List<WeakDelegate> _canExecuteChangedHandlers = new List<WeakDelegate>();

        protected bool IsDisposed { get; private set; }

        protected virtual bool CanExecuteAlwaysTrue => false;

        public bool CanExecute(object parameter)
        {
            return !IsDisposed && (CanExecuteAlwaysTrue || GetCanExecute(parameter));
        }

        protected virtual bool GetCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public virtual event EventHandler CanExecuteChanged
        {
            add => _canExecuteChangedHandlers.Add(WeakDelegateFactory.Create(value ?? throw new ArgumentNullException(nameof(value))));
            // Removal builds a new wrapper and relies on WeakDelegate equality (same live target
            // and method) to find the stored one.
            remove => _canExecuteChangedHandlers.Remove(WeakDelegateFactory.Create(value ?? throw new ArgumentNullException(nameof(value))));
        }

        public void Dispose()
        {
            // The flag is set before OnDispose runs, so CanExecute and Execute already treat the
            // command as disposed during subclass cleanup.
            IsDisposed = true;
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
