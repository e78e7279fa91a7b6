using System;
using System.Diagnostics;
using System.Windows;
using PriraRa.Installer.Services;
using PriraRa.Installer.ViewModels;
using PriraRa.Installer.ViewModels.Base.Commands;
using PriraRa.Installer.Views;

namespace PriraRa.Installer
{
    public class App : Application
    {
        private InstallerMainWindowViewModel _mainWindowViewModel;

        protected override void OnStartup(StartupEventArgs e)
        {
            if (e.Args.Length > 0 && e.Args[0] == @"/debug")
            {
                Logger.UseLogger();
            }

            WeakDelegateFactory.Initialize(new DesktopWeakDelegateImplementationFactory());

            _mainWindowViewModel = new InstallerMainWindowViewModel();
            var window = new MainWindow(_mainWindowViewModel);

            DispatcherUnhandledException += (sender, args) =>
            {
                _mainWindowViewModel.SetException(args.Exception);
                args.Handled = true;
            };

            window.Show();
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _mainWindowViewModel.Dispose();
            base.OnExit(e);
        }

        [STAThread]
        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }
    }
}
