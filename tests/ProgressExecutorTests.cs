/*
 * Checks that a step of weight 10 started at 70 ends by reporting 70 + 10 = 80, although the step
 * itself reports nothing.
 */
using System.Threading.Tasks;
using PriraRa.Installer.Models;
using Xunit;

namespace PriraRa.Installer.Tests
{
    public class ProgressExecutorTests
    {
        [Fact]
        public async Task StepThatReportsNothingEndsAtItsFullWeight()
        {
            using (var executor = new ProgressExecutor())
            {
                var last = -1;
                executor.ProgressChanged += (percentage, text) => last = percentage;

                executor.SetProgress(70);
                await executor.ExecuteAsync(() => Task.Delay(1), 10);

                Assert.Equal(80, last);
            }
        }
    }
}
