/*
 * Downloads, checks and installs one fixed .NET SDK release for the machine's architecture, using
 * a working folder under the per-user LocalAppData dotnet directory. Callers must run
 * DownloadAsync, then ValidateAsync, then InstallAsync on the same instance, because only the
 * download sets the file path the other two read. The download resumes a partial file when a HEAD
 * request shows it is a usable prefix. Validation compares the file's SHA-512 with checksum
 * providers tried in order. Installation runs the installer quietly, reports progress from a
 * timer, and waits on a TaskCompletionSource that the process's Exited event completes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using PriraRa.Installer.Models;
using Timer = System.Timers.Timer;

namespace PriraRa.Installer.Services.Sdk
{
    public class SdkInstallationService
    {
        private const string DownloadingStepName = "Downloading .NET SDK";
        private const string InstallingStepName = "Installing .NET SDK";
        private const string VerifyingStepName = "Verifying .NET SDK integrity with checksum";

        private const string SdkDownloadFailed = "SDK download failed";
        private const string DownloadedSdkFileIsCorrupted = "The downloaded SDK file is corrupted";
        private const string CouldNotFindAWorkingSdkWebPath = "Could not find a working SDK web path";
        private const string SdkInstallationFailed = "SDK installation failed";

        /// <summary>
        /// Kept unexpanded here; the constructor expands only the temp path derived from it.
        /// </summary>
        private const string InstallationRootPath = @"%LocalAppData%\Microsoft\dotnet";
        private const string InstallationTempPath = InstallationRootPath + @"\temp";

        private readonly string _downloadDirectoryPath;
        /// <summary>
        /// Set only by DownloadAsync; ValidateAsync and InstallAsync read it, so they fail if no
        /// download ran first.
        /// </summary>
        private string _downloadTargetPath;

        private const string AssetType = "sdk";
        private const string AssetVersion = "6.0.100";
        private const FileType AssetFileType = FileType.Exe;

        private readonly SdkAsset _asset;

        /// <summary>
        /// Bytes already on disk when a download resumes, or zero for a fresh one; the progress
        /// total is this plus the response length.
        /// </summary>
        private long _initialLength;
        /// <summary>
        /// These three fields are shared by InstallAsync, the timer callback and the Exited
        /// handler, so each install overwrites them.
        /// </summary>
        private TaskCompletionSource<bool> _installationTaskCompletionSource;
        private Timer _installationTimer;
        private StepProgress _installationProgress;

        /// <summary>
        /// Tried in order; the first checksum matching the file's hash accepts it.
        /// </summary>
        private readonly ISdkCheckSumProvider[] _sdkCheckSumProviders =
        {
            new StaticNet60100BinariesChecksumProvider(),
            new DotNetCliSdkCheckSumProvider()
        };

        /// <summary>
        /// Tried in order; the first provider returning a non-null URL is used.
        /// </summary>
        private readonly ISdkUrlProvider[] _sdkUrlProviders =
        {
            new DotNetInstallLocalSdkUrlProvider(),
            new DotNetInstallPs1SdkUrlProvider(),
            new DotNetMicrosoftComSdkUrlProvider()
        };

        public SdkInstallationService()
        {
            var architectureService = new ArchitectureService();
            var architecture = architectureService.GetArchitecture();

            // The file name is "dotnet-sdk-6.0.100-win-", then the architecture's file-name part
            // and the extension for the Exe file type.
            _asset = new SdkAsset(
                AssetType,
                AssetVersion,
                $"dotnet-sdk-{AssetVersion}-win-{ArchitectureToString.ToFileNamePart(architecture)}{FileTypeToString.ToExtension(AssetFileType)}",
                architecture,
                AssetFileType);

            _downloadDirectoryPath = Environment.ExpandEnvironmentVariables(InstallationTempPath);
        }

        public static bool IsInstalled()
        {
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = "dotnet",
                    Arguments = "--list-sdks",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                process.Start();

                // Reading stdout to the end before WaitForExit keeps a full pipe buffer from
                // blocking the child while this side waits for it.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // Each line starts with the SDK version followed by a space, so a preview such as
                // "6.0.100-rc.2..." does not count as 6.0.100.
                return output.Split('\n').Any(line => line.StartsWith(AssetVersion + " "));
            }
        }

        public async Task DownloadAsync(StepProgress progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            await progress.ReportAsync(0, DownloadingStepName);

            // These ServicePointManager settings are process-wide and apply to every later
            // request, not only this download.
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;

            var url = await FindWorkingSdkWebPathAsync(_asset, cancellationToken);

            PrepareTemp();

            _downloadTargetPath = Path.Combine(_downloadDirectoryPath, _asset.Name);
            _initialLength = 0;

            var request = (HttpWebRequest) WebRequest.Create(url);
            request.Proxy = null;
            request.Headers.Add("x-ms-version", "2014-02-14");

            // A file left by an earlier run is checked against the server size. With a 200 MB
            // remote file: a 200 MB local file finishes at once; 250 MB (larger) or 30 MB (below
            // 20%, i.e. 40 MB) restarts from scratch; 120 MB resumes from byte 120 MB. A HEAD
            // status other than 200 leaves _initialLength at zero, so the file is overwritten.
            if (File.Exists(_downloadTargetPath))
            {
                var initialLength = new FileInfo(_downloadTargetPath).Length;

                var requestLength = (HttpWebRequest) WebRequest.Create(url);
                requestLength.Method = "HEAD";
                requestLength.Proxy = null;

                using (var responseLength = (HttpWebResponse) await requestLength.GetResponseAsync())
                {
                    if (responseLength.StatusCode == HttpStatusCode.OK)
                    {
                        if (responseLength.ContentLength == initialLength)
                        {
                            await progress.ReportAsync(100, DownloadingStepName);
                            return;
                        }

                        if (responseLength.ContentLength < initialLength || initialLength < responseLength.ContentLength * 0.2)
                        {
                            // Deletes the whole temp folder, logs included, then recreates it
                            // empty.
                            DeleteTemp();
                            PrepareTemp();
                        }
                        else
                        {
                            _initialLength = initialLength;
                            // Asks for bytes from this offset to the end, so the response length
                            // counts only the remaining part.
                            request.AddRange(_initialLength);
                        }
                    }
                }
            }

            if (!(await request.GetResponseAsync() is HttpWebResponse response))
            {
                throw new Exception(SdkDownloadFailed);
            }

            using (response)
            {
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.PartialContent)
                {
                    throw new Exception(SdkDownloadFailed);
                }

                // A server that ignores the Range header answers 200 with the whole file, which then
                // replaces the partial file instead of being appended to it.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    _initialLength = 0;
                }

                var contentLength = response.ContentLength;

                using (var input = response.GetResponseStream())
                using (var output = new FileStream(_downloadTargetPath, _initialLength > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    const int blockSize = 1048576;

                    var buffer = new byte[blockSize];
                    int bytesRead;

                    while ((bytesRead = await input.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        await output.WriteAsync(buffer, 0, bytesRead, cancellationToken);

                        // output.Length includes the resumed bytes. With 120 MB on disk and 80 MB
                        // to fetch, after 40 MB more it is 160 * 100 / 200 = 80%; the MB figures
                        // use integer division.
                        var percent = (int) (output.Length * 100 / (contentLength + _initialLength));
                        await progress.ReportAsync(percent, $"{DownloadingStepName} ({output.Length / 1024 / 1024} MB / {(contentLength + _initialLength) / 1024 / 1024} MB)");
                    }
                }
            }
        }

        /// <summary>
        /// On no match the temp folder is deleted, so the next download starts from nothing;
        /// exceptions from a provider pass through without that cleanup.
        /// </summary>
        public async Task ValidateAsync(StepProgress progress, CancellationToken cancellationToken)
        {
            await progress.ReportAsync(0, VerifyingStepName);

            var hash = await ComputeSdkFileHashAsync(cancellationToken);

            foreach (var provider in _sdkCheckSumProviders)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(cancellationToken);
                }

                // The provider call takes no token, so cancellation is only checked between
                // providers.
                var checkSum = await provider.GetSdkCheckSumAsync(_asset);

                if (hash.Equals(checkSum, StringComparison.OrdinalIgnoreCase))
                {
                    await progress.ReportAsync(100, VerifyingStepName);
                    return;
                }
            }

            DeleteTemp();
            throw new Exception(DownloadedSdkFileIsCorrupted);
        }

        public async Task InstallAsync(StepProgress progress, CancellationToken cancellationToken)
        {
            _installationProgress = progress;

            await progress.ReportAsync(0, InstallingStepName);

            // Earlier logs are removed first, each deletion failure logged and skipped, so the
            // folder holds this run's log.
            var log = Path.Combine(_downloadDirectoryPath, "sdk-install.log");

            foreach (var file in Directory.GetFiles(_downloadDirectoryPath, "*.log"))
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(cancellationToken);
                }

                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, nameof(InstallAsync));
                }
            }

            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = _downloadTargetPath,
                    Arguments = $"/install /quiet /norestart /log \"{log}\"",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                Logger.Log("Starting installation process: " + process.StartInfo.FileName + " " + process.StartInfo.Arguments, nameof(InstallAsync));

                // Without this the Exited event would not be raised and the await below would
                // never complete.
                process.EnableRaisingEvents = true;
                process.Exited += OnInstallationFinished;

                // Created before Start so an Exited event that comes at once has a source to
                // complete.
                _installationTaskCompletionSource = new TaskCompletionSource<bool>();

                // The timer starts before the process, so it may report a few ticks while the
                // process is still being launched.
                MonitorInstallProcess();

                try
                {
                    process.Start();
                }
                catch
                {
                    // Stops and releases the timer, which no Exited event will stop.
                    OnInstallationFinished(process, EventArgs.Empty);
                    throw;
                }

                // When the process has already exited, the wait is skipped; ExitCode is readable
                // either way.
                if (!process.HasExited)
                {
                    await _installationTaskCompletionSource.Task;
                }

                // 3010 is the installer's success that asks for a restart, which /norestart defers.
                if (process.ExitCode != 0 && process.ExitCode != 3010)
                {
                    throw new Exception(SdkInstallationFailed);
                }

                await progress.ReportAsync(100, InstallingStepName);
            }
        }

        /// <summary>
        /// Fires every 100 ms on a thread-pool thread until OnInstallationFinished stops it.
        /// </summary>
        private void MonitorInstallProcess()
        {
            _installationTimer = new Timer(100);
            _installationTimer.Elapsed += OnInstallationTimer;
            _installationTimer.AutoReset = true;
            _installationTimer.Enabled = true;

            _installationTimer.Start();
        }

        private void OnInstallationTimer(object sender, ElapsedEventArgs e)
        {
            if (_installationProgress == null)
            {
                return;
            }

            if (_installationTaskCompletionSource == null)
            {
                return;
            }

            // Once the completion source has a result, ticks that were already queued report
            // nothing.
            if (_installationTaskCompletionSource.Task.Status != TaskStatus.WaitingForActivation &&
                _installationTaskCompletionSource.Task.Status != TaskStatus.Running)
            {
                return;
            }

            // Progress is estimated from the number of files in the temp folder, 20 counting as
            // done: 7 files give 7 * 100 / 20 = 35%, and 25 files cap at 100%.
            var percent = Directory.GetFiles(_downloadDirectoryPath).Length * 100 / 20;

            if (percent > 100)
            {
                percent = 100;
            }

            // The returned task is not awaited, so the timer thread does not wait for the report.
            _installationProgress.ReportAsync(percent, InstallingStepName);
        }

        /// <summary>
        /// Runs either from Exited or from the failed-start path, once per install, because a
        /// second SetResult on the same source would throw.
        /// </summary>
        private void OnInstallationFinished(object sender, EventArgs e)
        {
            if (_installationTimer != null)
            {
                _installationTimer.Stop();
                _installationTimer.Elapsed -= OnInstallationTimer;
                _installationTimer?.Dispose();
            }

            _installationTaskCompletionSource?.SetResult(true);
        }

        /// <summary>
        /// Failures are logged and swallowed so the exception thrown after cleanup by the caller is
        /// the one that surfaces.
        /// </summary>
        private void DeleteTemp()
        {
            try
            {
                if (Directory.Exists(_downloadDirectoryPath))
                {
                    Directory.Delete(_downloadDirectoryPath, recursive: true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, nameof(DeleteTemp));
            }
        }

        private void PrepareTemp()
        {
            if (!Directory.Exists(_downloadDirectoryPath))
            {
                Directory.CreateDirectory(_downloadDirectoryPath);
            }
        }

        /// <summary>
        /// Up to ten attempts, 100 ms apart, cover a file that is briefly locked; after the tenth
        /// failure the last exception is thrown.
        /// </summary>
        private async Task<string> ComputeSdkFileHashAsync(CancellationToken cancellationToken)
        {
            Exception lastException = null;

            for (var i = 0; i < 10; i++)
            {
                try
                {
                    using (var stream = File.OpenRead(_downloadTargetPath))
                    {
                        using (var sha512 = SHA512.Create())
                        {
                            // The 64-byte digest becomes 128 lowercase hex characters with no
                            // separators, matched case-insensitively later.
                            return BitConverter.ToString(sha512.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, nameof(ComputeSdkFileHashAsync));
                    lastException = ex;
                    await TaskEx.Delay(100, cancellationToken);
                }
            }

            throw lastException;
        }

        /// <summary>
        /// A cancellation ends the search early and surfaces as the same not-found exception as
        /// when every provider returns null.
        /// </summary>
        private async Task<string> FindWorkingSdkWebPathAsync(SdkAsset asset, CancellationToken cancellationToken)
        {
            foreach (var provider in _sdkUrlProviders)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                var result = await provider.GetSdkUrlAsync(asset);

                if (result != null)
                {
                    return result;
                }
            }

            throw new Exception(CouldNotFindAWorkingSdkWebPath);
        }
    }
}
