/*
 * Tests the search for expert folders and the Channel it reports through. The first test builds a
 * folder tree under the temp directory, points XDG_CONFIG_HOME at it so the roaming folder
 * resolves there, and reads the found paths while the search runs. The second checks how ReadAll
 * ends when cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriraRa.Installer.Services.Mt;
using Xunit;

namespace PriraRa.Installer.Tests
{
    public class EaPathTests
    {
        [Fact]
        public async Task RoamingSearchYieldsTheExpertsFoldersOfTerminals()
        {
            var roaming = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string Folder(string relativePath) =>
                Directory.CreateDirectory(Path.Combine(roaming, relativePath)).FullName;

            var mql5 = Folder("MetaQuotes/Terminal/1A2B/MQL5/Experts");
            var mql4 = Folder("MetaQuotes/Terminal/1A2B/MQL4/Experts");
            // The nested Experts folder, the folder outside Terminal and the Terminal$Old folder
            // must not be reported; only the two above may appear.
            Folder("MetaQuotes/Terminal/1A2B/MQL5/Experts/Nested/Experts");
            Folder("MetaQuotes/Other/MQL5/Experts");
            Folder("MetaQuotes/Terminal$Old/MQL5/Experts");

            // The previous value is restored in finally so later tests see the real environment.
            var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", roaming);
            try
            {
                var channel = new Channel<string>();
                // The search is awaited only after reading, so ReadAll takes paths while it runs;
                // ToList returns only when the read ends.
                var search = new RoamingEaPathProvider(channel).FindEaPathsAsync(CancellationToken.None);

                var found = channel.ReadAll(CancellationToken.None).ToList();

                // Sorting makes the check independent of discovery order.
                Assert.Equal(new[] { mql4, mql5 }, found.OrderBy(x => x));
                await search;
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
                Directory.Delete(roaming, true);
            }
        }

        [Fact]
        public void ReadAllCancelledWhileWaitingThrowsOperationCanceled()
        {
            // A cancellation that lands between two waits ends the read quietly instead, so this
            // tries until one lands in a wait.
            Exception exception = null;
            // Up to ten tries, each with a source that cancels after 50 ms; the loop stops at the
            // first exception.
            for (var i = 0; i < 10 && exception == null; i++)
            {
                using (var cancellation = new CancellationTokenSource(50))
                {
                    // Nothing writes to this channel, so ReadAll waits until the token fires.
                    exception = Record.Exception(() => new Channel<string>().ReadAll(cancellation.Token).ToList());
                }
            }

            Assert.IsType<OperationCanceledException>(exception);
        }
    }
}
