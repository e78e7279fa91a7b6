/*
 * Runs the installer window's workflow. The install command runs three stages in order, SDK, then
 * the program, then EA, and turns their progress into the percentage and step text bound to the
 * view. Each stage method catches its own failures and returns the exception instead of throwing,
 * so a failed stage does not stop the later ones. InstallAsync then combines the returned
 * exceptions into InstallationError, while SetException reports failures outside the stages. The
 * finish command can start the installed program and then exits the process. One cancellation
 * token source is shared by the stages and is cancelled on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft;
using PriraRa.Installer.Models;
using PriraRa.Installer.Services;
using PriraRa.Installer.Services.Mt;
using PriraRa.Installer.Services.Sdk;
using PriraRa.Installer.ViewModels.Base;
using PriraRa.Installer.ViewModels.Base.Commands;

namespace PriraRa.Installer.ViewModels
{
    public class InstallerMainWindowViewModel : NotificationObject,
        IDisposable
    {
        #region Fields

        private int _progress;

        private string _stepName;

        private readonly AsyncRelayCommand _installCommand;

        private readonly RelayCommand _finishInstallationCommand;

        private readonly Progress<ProgressEventArgs> _progressHandler;

        /// <summary>
        /// Each stage runs through ExecuteAsync with a weight; its ProgressChanged event is handled
        /// by an OnProgressChanged overload, which copies the report into Progress and StepName.
        /// </summary>
        private readonly ProgressExecutor _progressExecutor;

        private readonly SdkInstallationService _sdkInstallationService;

        private readonly EaInstallationService _eaInstallationService;

        private readonly ProgramInstallationService _programInstallationService;

        /// <summary>
        /// Defaults to true, so FinishInstallation launches the program unless the user clears it
        /// or the installation failed.
        /// </summary>
        private bool _startAfterInstallation = true;

        private bool _installationFinished;

        private bool _installationFailed;

        private string _installationError;

        /// <summary>
        /// Shared by the SDK and program stages and linked into the EA stage's token; Dispose
        /// cancels it, which requests cancellation of any stage still running.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Upper bound for the EA stage only; InstallEaAsync multiplies it by 1000 to give 30000 ms
        /// for CancelAfter.
        /// </summary>
        private const int EaInstallTimeoutSeconds = 30;

        #endregion Fields

        #region Ctors

        public InstallerMainWindowViewModel()
        {
            _cancellationTokenSource = new CancellationTokenSource();

            _sdkInstallationService = new SdkInstallationService();
            _eaInstallationService = new EaInstallationService();
            _programInstallationService = new ProgramInstallationService();

            _installCommand = new AsyncRelayCommand(InstallAsync);
            _finishInstallationCommand = new RelayCommand(FinishInstallation);

            _progressHandler = new Progress<ProgressEventArgs>();
            _progressHandler.ProgressChanged += OnProgressChanged;
            _progressExecutor = new ProgressExecutor();
            _progressExecutor.ProgressChanged += OnProgressChanged;
        }

        /// <summary>
        /// Marks the installation both finished and failed, then shows the exception's text
        /// followed by up to two levels of inner exceptions, each after a blank line.
        /// </summary>
        public void SetException(Exception exception)
        {

            Logger.Log(exception);

            InstallationFinished = true;
            InstallationFailed = true;
            var error = exception.ToString();
            if (exception.InnerException != null)
            {
                error += "\n\n" + exception.InnerException?.ToString();
            }

            if (exception.InnerException?.InnerException != null)
            {
                error += "\n\n" + exception.InnerException.InnerException.ToString();
            }

            InstallationError = error;
        }

        #endregion Ctors


        #region Props

        public ICommand InstallCommand => _installCommand;

        public ICommand FinishInstallationCommand => _finishInstallationCommand;

        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public string StepName
        {
            get => _stepName;
            private set => SetProperty(ref _stepName, value);
        }

        public bool StartAfterInstallation
        {
            get => _startAfterInstallation;
            set => SetProperty(ref _startAfterInstallation, value);
        }

        public bool InstallationFinished
        {
            get => _installationFinished;
            private set => SetProperty(ref _installationFinished, value);
        }

        public bool InstallationFailed
        {
            get => _installationFailed;
            private set => SetProperty(ref _installationFailed, value);
        }

        public string InstallationError
        {
            get => _installationError;
            private set => SetProperty(ref _installationError, value);
        }

        #endregion Props

        #region Private methods

        /// <summary>
        /// Sets both bound properties; each setter raises PropertyChanged only when its value
        /// differs from the current one.
        /// </summary>
        private void OnProgressChanged(int percentage,
            string stepText)
        {
            Progress = percentage;
            StepName = stepText;
        }

        /// <summary>
        /// Handler for the Progress&lt;ProgressEventArgs&gt; instance, which calls it through the
        /// synchronization context captured when that instance was created.
        /// </summary>
        private void OnProgressChanged(object sender,
            ProgressEventArgs e)
        {
            Progress = e.Percentage;
            StepName = e.Text;
        }

        private async Task InstallAsync()
        {
            Logger.Log("Start installation");

            // The three weights add up to 100.
            const int sdkWeight = 70;
            const int programWeight = 10;
            const int eaWeight = 20;

            try
            {
                // Stages run one after another; each returns null on success or the exception that
                // stopped it, so all three always run.
                var sdk = await InstallSdkAsync(sdkWeight);
                var program = await InstallProgramAsync(programWeight);
                var ea = await InstallEaAsync(eaWeight);

                // Set even when stages failed, so the view can move to its final state either way.
                InstallationFinished = true;

                if (sdk != null || ea != null || program != null)
                {
                    InstallationFailed = true;

                    // Messages are added in SDK, EA, program order, not run order; e.g. an SDK
                    // failure with an inner exception gives "SDK installation error:
                    // <message>\n<inner message>\n".
                    var installerError = new StringBuilder(string.Empty);
                    installerError.Append(sdk != null ? $"SDK installation error: {sdk.Message}\n" : string.Empty);
                    installerError.Append(sdk?.InnerException != null
                        ? $"{sdk.InnerException.Message}\n"
                        : string.Empty);

                    installerError.Append(ea != null ? $"EA installation error: {ea.Message}\n" : string.Empty);
                    installerError.Append(
                        ea?.InnerException != null ? $"{ea.InnerException.Message}\n" : string.Empty);

                    installerError.Append(program != null
                        ? $"Program installation error: {program.Message}\n"
                        : string.Empty);
                    installerError.Append(program?.InnerException != null
                        ? $"{program.InnerException.Message}\n"
                        : string.Empty);

                    var error = installerError.ToString();
                    Logger.Log(error);

                    InstallationError = error;
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
                SetException(e);
            }
        }

        /// <summary>
        /// Gives the full weight to the SDK stage when the SDK is already present; otherwise it
        /// splits the weight 3/7, 1/7, 3/7 across download, validation and install using integer
        /// division, so 70 gives 30, 10 and 30, but 10 would give 4, 1 and 4.
        /// </summary>
        private async Task<Exception> InstallSdkAsync(int totalWeight)
        {
            Logger.Log("Installing SDK");

            try
            {
                // If the check throws, the error is only logged and the code goes on as though the
                // SDK were missing.
                if (SdkInstallationService.IsInstalled())
                {
                    Logger.Log("SDK is already installed");
                    _progressExecutor.SetProgress(totalWeight);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }

            Logger.Log("SDK is not installed");
            try
            {
                Logger.Log("Start downloading SDK");
                // The lambda reads StepProgress only when ExecuteAsync calls it. After
                // ConfigureAwait(false), the rest of this method may run on a pool thread, but
                // InstallAsync's own awaits return to its captured context.
                await _progressExecutor.ExecuteAsync(
                    () => _sdkInstallationService.DownloadAsync(
                        _progressExecutor.StepProgress, _cancellationTokenSource.Token),
                    (totalWeight * 3) / 7).ConfigureAwait(false);
                Logger.Log("Start validating downloaded SDK");
                await _progressExecutor.ExecuteAsync(
                    () => _sdkInstallationService.ValidateAsync(_progressExecutor.StepProgress,
                        _cancellationTokenSource.Token),
                    (totalWeight * 1) / 7).ConfigureAwait(false);
                Logger.Log("Start SDK installer");
                await _progressExecutor.ExecuteAsync(
                    () => _sdkInstallationService.InstallAsync(_progressExecutor.StepProgress,
                        _cancellationTokenSource.Token),
                    (totalWeight * 3) / 7).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.Log(e);
                // A failure in any step skips the SDK steps that remain.
                return e;
            }

            return null;
        }

        private async Task<Exception> InstallEaAsync(int totalWeight)
        {
            Logger.Log("Installing EA");

            // The linked token is cancelled either by the shared source or when the 30-second
            // timer fires; the using declarations dispose both sources when the method returns.
            using var stepTimeoutTokenSource = new CancellationTokenSource();
            using var unitedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
                _cancellationTokenSource.Token, stepTimeoutTokenSource.Token);
            var unitedToken = unitedTokenSource.Token;
            // Runs only when the timeout source itself cancels, so the log line tells a timeout
            // apart from an outside cancellation.
            stepTimeoutTokenSource.Token.Register(() => Logger.Log(
                $"Installing EA cancelled because of timeout of {EaInstallTimeoutSeconds} seconds elapsed"));
            stepTimeoutTokenSource.CancelAfter(EaInstallTimeoutSeconds * 1000);

            try
            {
                await _progressExecutor.ExecuteAsync(
                    () => _eaInstallationService.InstallAsync(
                        _progressExecutor.StepProgress, unitedToken),
                    totalWeight).ConfigureAwait(false);
            }
            catch (OperationCanceledException oce)
            {
                // Channel.ReadAll throws OperationCanceledException when the timeout ends its wait;
                // TaskCanceledException derives from it.
                Logger.Log(oce);
                // A timeout or cancellation is reported as success, so it never marks the
                // installation as failed.
                return null;
            }
            catch (Exception e)
            {
                Logger.Log(e);
                return e;
            }

            return null;
        }

        /// <summary>
        /// Gives the whole weight to a single install call, then treats a missing executable as a
        /// failure. Failures in shortcut creation or the firewall rule are only logged and do not
        /// count as failures.
        /// </summary>
        private async Task<Exception> InstallProgramAsync(int totalWeight)
        {
            Logger.Log("Installing program");

            try
            {
                await _progressExecutor.ExecuteAsync(() => _programInstallationService.InstallAsync(
                        _progressExecutor.StepProgress, _cancellationTokenSource.Token),
                    totalWeight).ConfigureAwait(false);

                // Catches the case where the install call returned without error but left no file
                // at the expected path.
                if (!File.Exists(_programInstallationService.GetInstallationFilePath()))
                {
                    return new Exception("Program installation failed");
                }
            }
            catch (Exception e)
            {
                Logger.Log(e);
                return e;
            }

            // The two shortcut calls share one try block, so if the desktop shortcut throws, the
            // Programs-folder shortcut is not attempted.
            try
            {
                // To Desktop folder
                _programInstallationService.CreateShortcut(
                    Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));

                // To Programs folder
                _programInstallationService.CreateShortcut(
                    Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            try
            {
                // Runs even when shortcut creation failed, because that error was caught above.
                FirewallService.AddRule(_programInstallationService.GetInstallationFilePath());
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }

            return null;
        }

        /// <summary>
        /// Exits the process with code 0 in every case, right after the optional launch, so Dispose
        /// is not called from here.
        /// </summary>
        private void FinishInstallation()
        {
            if (StartAfterInstallation && !InstallationFailed)
            {
                Process.Start(_programInstallationService.GetInstallationFilePath());
            }

            Environment.Exit(0);
        }

        #endregion Private methods

        #region IDisposable

        public void Dispose()
        {
            // Cancelling before disposing lets any running stage see the cancellation; setting the
            // field to null makes a repeated call skip the source.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            // Unsubscribing removes the references the progress objects hold to this view model
            // through its handlers.
            _progressHandler.ProgressChanged -= OnProgressChanged;
            _progressExecutor.ProgressChanged -= OnProgressChanged;

            _installCommand.Dispose();
            _finishInstallationCommand.Dispose();
        }

        #endregion IDisposable
    }
}
