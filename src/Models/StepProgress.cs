/*
 * Lets a step report a percentage and text to the shared progress handler. The report is sent onto
 * the application dispatcher thread, and the short delay returned lets the caller yield between
 * reports.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace PriraRa.Installer.Models
{
    public class StepProgress
    {
        private readonly IProgress<ProgressEventArgs> _mainProgress;

        public StepProgress(IProgress<ProgressEventArgs> mainProgress)
        {
            _mainProgress = mainProgress;
        }

        public Task ReportAsync(int percentage, string text)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => { _mainProgress.Report(new ProgressEventArgs(percentage, text)); }), DispatcherPriority.Normal);
            return TaskEx.Delay(1);
        }
    }
}
