/*
 * Searches the tree under a subclass-chosen base path for folders named Experts. Matches whose
 * full path contains "terminal" are written to the shared channel, and the channel is completed
 * when the search ends. The search runs as a long-running task. Because FindFolders builds a lazy
 * sequence, directories are read as the loop advances, so paths reach the consumer while the walk
 * continues. Subtrees are skipped when the path contains '$', equals the Windows folder, or throws
 * while being read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PriraRa.Installer.Services.Mt
{
    public abstract class EaPathProviderBase
    {
        private readonly Channel<string> _channel;

        protected EaPathProviderBase(Channel<string> channel) 
        {
            _channel = channel;
        }

        protected abstract string BasePath { get; }

        /// <summary>
        /// Returns as soon as the task is started, so the "Finish searching" log line is written
        /// right after the search begins, not when it ends.
        /// </summary>
        public Task FindEaPathsAsync(CancellationToken cancellationToken)
        {
            Logger.Log($"Start searching in {BasePath}");
            var baseDirectoryInfo = new DirectoryInfo(BasePath);
            var task = Task.Factory.StartNew(
                () =>
                {
                    var directories = FindFolders(baseDirectoryInfo, "Experts", cancellationToken);
                    foreach (var directory in directories)
                    {
                        // The check runs on the lower-cased full path, so a folder such as
                        // D:\Data\Terminal\A1\MQL5\Experts passes, while D:\Tools\Experts is
                        // skipped.
                        if (directory.FullName.ToLower().Contains("terminal"))
                        {
                            _channel.Write(directory.FullName);
                        }
                    }

                    // The consumer's ReadAll loop only stops once this is called and the queue is
                    // empty, or on cancellation.
                    _channel.Complete();
                }, 
                cancellationToken, 
                TaskCreationOptions.LongRunning, 
                TaskScheduler.Default);

            Logger.Log($"Finish searching in {BasePath}");
            return task;
        }

        private IEnumerable<DirectoryInfo> FindFolders(DirectoryInfo parentDirectory, string directoryToFind, CancellationToken cancellationToken)
        {
            var noResult = new DirectoryInfo[0];

            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return noResult;
                }

                // Paths containing '$', such as C:\$Recycle.Bin, are not searched.
                if (parentDirectory.FullName.Contains('$'))
                {
                    return noResult;
                }

                if (parentDirectory.FullName.Equals(Environment.GetFolderPath(Environment.SpecialFolder.Windows), StringComparison.InvariantCultureIgnoreCase))
                {
                    return noResult;
                }

                var directories = parentDirectory.GetDirectories();
                var matchedFolders = directories
                    .Where(d => d.Name.Equals(directoryToFind, StringComparison.CurrentCultureIgnoreCase))
                    .ToArray();

                // Matched folders are returned without being searched further, so an Experts
                // folder nested inside another Experts folder is never found. Every other child is
                // searched recursively on demand, and each call's own try/catch turns a subtree
                // that cannot be read into an empty result.
                return matchedFolders.Concat(
                    directories
                        .Except(matchedFolders)
                        .SelectMany(d => FindFolders(d, directoryToFind, cancellationToken)));
            }
            catch (Exception exception)
            {
                Logger.Log(exception);
                return noResult;
            }
        }
    }
}
