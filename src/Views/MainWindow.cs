/*
 * Builds the main window around the given view model, which becomes its binding context and is
 * disposed once closing starts.
 */
using System.Windows;
using PriraRa.Installer.ViewModels;

namespace PriraRa.Installer.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow(InstallerMainWindowViewModel mainWindowViewModel)
        {
            DataContext = mainWindowViewModel;

            Closing += (sender, args) =>
            {
                mainWindowViewModel.Dispose();
            };

            InitializeComponent();
        }
    }
}
