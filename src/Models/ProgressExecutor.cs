/*
 * Combines weighted steps into one overall progress value. Each ExecuteAsync call runs a step on a
 * background task. The step reports 0–100 percentages through StepProgress, and OnProgressChanged
 * scales each report by the step's weight and adds it to the progress reached before the step. The
 * steps share the fields that hold the start value and the weight, so they must run one at a time.
 */
using System;
using System.Threading.Tasks;
using Microsoft;

namespace PriraRa.Installer.Models
{
    public class ProgressExecutor: IDisposable
    {
        private readonly Progress<ProgressEventArgs> _progressHandler;
        private int _progress;
        private int _currentStepProgressWeight;
        private int _progressBeforeStep;

        public ProgressExecutor()
        {
            _progressHandler = new Progress<ProgressEventArgs>();
            _progressHandler.ProgressChanged += OnProgressChanged;

            StepProgress = new StepProgress(_progressHandler);
        }

        public StepProgress StepProgress { get; }

        public async Task ExecuteAsync(Func<Task> actionAsync, int progressWeight)
        {
            _progressBeforeStep = _progress;
            _currentStepProgressWeight = progressWeight;
            await TaskEx.Run(actionAsync).ConfigureAwait(false);

            // This sets the exact end value even if the step never reported 100.
            SetProgress(_progressBeforeStep + progressWeight);
        }

        public event Action<int, string> ProgressChanged;

        public void SetProgress(int progress, string text = null)
        {
            _progress = progress;
            ProgressChanged?.Invoke(_progress, text);
        }

        private void OnProgressChanged(object sender, ProgressEventArgs e)
        {
            // Multiplying before dividing keeps the integer precision. For example, a start of 40,
            // a weight of 20 and a report of 50% give 40 + 20*50/100 = 50.
            SetProgress(_progressBeforeStep + _currentStepProgressWeight * e.Percentage / 100, e.Text);
        }

        public void Dispose()
        {
            _progressHandler.ProgressChanged -= OnProgressChanged;

        }
    }
}
