using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PriraRa.Installer.Models;

namespace PriraRa.Installer.Services
{
    /// <summary>
    /// Writes the program that ships inside the installer to the user's local application data, and
    /// links to it from shortcut folders.
    /// </summary>
    public class ProgramInstallationService
    {
        private const string InstallingStepName = "Installing PriraRa";
        private const string ProgramResourceName = "PriraRa.Installer.Resources.PriraRa.exe";

        public string GetInstallationFilePath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriraRa", "PriraRa.exe");
        }

        /// <summary>
        /// Overwrites an existing copy of the program.
        /// </summary>
        public async Task InstallAsync(StepProgress progress, CancellationToken cancellationToken)
        {
            await progress.ReportAsync(0, InstallingStepName);

            var filePath = GetInstallationFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            using (var input = Assembly.GetExecutingAssembly().GetManifestResourceStream(ProgramResourceName))
            using (var output = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                await input.CopyToAsync(output, 81920, cancellationToken);
            }

            await progress.ReportAsync(100, InstallingStepName);
        }

        /// <summary>
        /// Writes an Internet shortcut to the installed program into the folder, replacing one left
        /// by an earlier run.
        /// </summary>
        public void CreateShortcut(string folderPath)
        {
            var filePath = GetInstallationFilePath();
            File.WriteAllText(Path.Combine(folderPath, "PriraRa.url"),
                $"[InternetShortcut]\r\nURL=file:///{filePath}\r\nIconFile={filePath}\r\n");
        }
    }
}
