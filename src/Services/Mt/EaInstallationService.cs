/*
 * Copies two embedded expert files into every target folder that a background path search finds,
 * and reports progress as it goes. The search first covers the roaming application data folder.
 * Only if that finds no target does it scan each fixed, removable or unknown drive in turn. In
 * each pass the search task writes paths into a channel, while this method drains it synchronously
 * on the calling thread and then awaits the task. Progress rises by 10 per copied folder, caps at
 * 90, and ends at 100.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PriraRa.Installer.Models;
using PriraRa.Installer.ViewModels.Base.Extensions;

namespace PriraRa.Installer.Services.Mt
{
    public class EaInstallationService
    {
        public async Task InstallAsync(StepProgress progress, CancellationToken cancellationToken)
        {
            // Start at 0%
            await progress.ReportAsync(0, "Installing EA-to-cBot-Bridge on all MT platforms");

            var channel = new Channel<string>();
            IEaPathProvider pathProvider = new RoamingEaPathProvider(channel);
            var searchTask = pathProvider.FindEaPathsAsync(cancellationToken);
            bool anyCopied = false;

            int progressValue = 0;
            Logger.Log("Start reading targets for copy");
            // Blocks here, copying each path as the search writes it; the loop ends when the
            // search completes the channel and the queue is empty, or on cancellation.
            foreach (var location in channel.ReadAll(cancellationToken))
            {
                Logger.Log($"Start copying to {location}");
                CopyFiles(location);
                anyCopied = true;

                // Adds 10 only while below 90, so progress goes 10, 20, … 90 and then stays at 90
                // for a tenth or later target.
                progressValue += progressValue < 90 ? 10 : 0;
                await progress.ReportAsync(progressValue, "Installing EA-to-cBot-Bridge on all MT platforms");
            }

            // The search task has already completed the channel by this point; awaiting it ensures
            // the task has finished before the method decides what to do next.
            await searchTask;

            // The whole-drive scan runs only when the roaming-folder search copied nothing.
            if (anyCopied)
            {
                await progress.ReportAsync(100, "EA-to-cBot-Bridge is installed on all MT platforms");
                return;
            }

            IEnumerable<DriveInfo> drives = DriveInfo
                .GetDrives()
                .Where(d => d.DriveType.In(DriveType.Fixed, DriveType.Removable, DriveType.Unknown));

            foreach (var drive in drives)
            {
                // Each drive gets a new channel because Complete cannot be undone; reusing a
                // completed channel would end ReadAll as soon as it drained.
                channel = new Channel<string>();
                IEaPathProvider allFoldersPathProvider = new AllFoldersEaPathProvider(drive, channel);
                var waitTask = allFoldersPathProvider.FindEaPathsAsync(cancellationToken);

                foreach (var location in channel.ReadAll(cancellationToken))
                {
                    CopyFiles(location);

                    // progressValue carries over from earlier drives, so the 90 cap applies across
                    // all drives together.
                    progressValue += progressValue < 90 ? 10 : 0;
                    await progress.ReportAsync(progressValue, "Installing EA-to-cBot-Bridge on all MT platforms");
                }

                await waitTask;
            }

            await progress.ReportAsync(100, "EA-to-cBot-Bridge is installed on all MT platforms");
        }

        private void CopyFiles(string targetLocation)
        {
            Logger.Log($"Copying files to {targetLocation}");
            CopyFile("EA-to-cBot-Bridge.ex5", targetLocation);
            CopyFile("EA-to-cBot-Bridge.ex4", targetLocation);
            Logger.Log($"Files copied to {targetLocation}");
        }
        private void CopyFile(string fileName, string targetLocation)
        {
            var fileData = GetFileData(fileName);
            var targetFilePath = Path.Combine(targetLocation, fileName);
            // Any existing file of the same name in the target folder is overwritten.
            File.WriteAllBytes(targetFilePath, fileData);
        }

        /// <summary>
        /// Takes the first manifest resource whose name ends with the file name, ignoring case;
        /// First throws InvalidOperationException when nothing matches, and a null stream yields an
        /// empty array.
        /// </summary>
        private byte[] GetFileData(string resourceFileName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = assembly.GetManifestResourceNames().First(x => x.EndsWith(resourceFileName, StringComparison.InvariantCultureIgnoreCase));
            using (var memoryStream = new MemoryStream())
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                stream?.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
