/*
 * Exposes a public constructor for RelayCommandWithoutInterface, whose own constructor is
 * protected, and adds no behavior.
 */
using System;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public class RelayCommand : RelayCommandWithoutInterface
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
