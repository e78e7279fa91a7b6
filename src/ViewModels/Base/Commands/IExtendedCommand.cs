using System.Windows.Input;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public interface IExtendedCommand : ICommand
    {
        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="parameter">For AsyncCommand this parameter will be ignored (always null)</param>
        new void Execute(object parameter);
    }
}
