using System.IO;
using PriraRa.Installer.Services;
using Xunit;

namespace PriraRa.Installer.Tests
{
    public class ProgramInstallationServiceTests
    {
        [Fact]
        public void ShortcutPointsAtTheInstalledProgram()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                var service = new ProgramInstallationService();
                service.CreateShortcut(folder);

                var lines = File.ReadAllLines(Path.Combine(folder, "PriraRa.url"));
                Assert.Equal("[InternetShortcut]", lines[0]);
                Assert.Contains("URL=file:///" + service.GetInstallationFilePath(), lines);
            }
            finally
            {
                // The recursive delete runs even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
