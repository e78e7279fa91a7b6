/*
 * Tests the SDK helpers: URL probing against a local HttpListener, IsInstalled against a fake
 * dotnet script put first on PATH, and the built-in checksums for different architectures and file
 * types.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PriraRa.Installer.Services.Sdk;
using Xunit;

namespace PriraRa.Installer.Tests
{
    public class SdkTests
    {
        /// <summary>
        /// Lets the test call FindWorkingSdkWebPathAsync directly with its own URLs.
        /// </summary>
        private class TestUrlProvider : SdkUrlProviderBase
        {
            public static Task<string> FindAsync(params string[] urls) => FindWorkingSdkWebPathAsync(urls);
        }

        /// <summary>
        /// Port 0 makes the OS pick an unused port, which is released again so a listener can bind
        /// it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task UrlProviderTakesTheFirstUrlAnsweringOk()
        {
            var prefix = $"http://127.0.0.1:{FreePort()}/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                var serving = Task.Run(async () =>
                {
                    // Exactly two requests are served. If the provider skipped the failing first
                    // URL, serving would wait for a second request that never comes and would not
                    // finish.
                    for (var i = 0; i < 2; i++)
                    {
                        var context = await listener.GetContextAsync();
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/present" ? 200 : 404;
                        context.Response.Close();
                    }
                });

                // The first URL gets 404 and the second gets 200, so the second is expected.
                Assert.Equal(prefix + "present", await TestUrlProvider.FindAsync(prefix + "missing", prefix + "present"));
                await serving;
            }

            // Nothing listens on a fresh port, so the request fails and the result is null.
            Assert.Null(await TestUrlProvider.FindAsync($"http://127.0.0.1:{FreePort()}/present"));
        }

        [Fact]
        public void IsInstalledReadsTheDotnetSdkListing()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var fakeDotnet = Path.Combine(folder, "dotnet");
            var path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the folder makes the fake dotnet win over any real one.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                bool IsInstalledWith(string listing)
                {
                    // A shell script that prints the listing; printf turns each \n into a newline
                    // and each doubled backslash into one, so the test needs /bin/sh and chmod.
                    File.WriteAllText(fakeDotnet, "#!/bin/sh\nprintf '" + listing + "'\n");
                    Process.Start("chmod", "+x " + fakeDotnet).WaitForExit();
                    return SdkInstallationService.IsInstalled();
                }

                Assert.True(IsInstalledWith("5.0.400 [/usr/share/dotnet/sdk]\\n6.0.100 [/usr/share/dotnet/sdk]\\n"));
                // The only entry is a prerelease of 6.0.100, and that alone must not count as
                // installed.
                Assert.False(IsInstalledWith("6.0.100-rc.2.21505.57 [C:\\\\Program Files\\\\dotnet\\\\sdk]\\n"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task StaticChecksumDependsOnArchitectureAndFileType()
        {
            // The expected prefixes differ in all three cases, so the result must depend on both
            // architecture and file type.
            var provider = new StaticNet60100BinariesChecksumProvider();
            Task<string> ChecksumOf(Architecture architecture, FileType fileType) =>
                provider.GetSdkCheckSumAsync(new SdkAsset("sdk", "6.0.100", "name", architecture, fileType));

            Assert.StartsWith("a3bf9404", await ChecksumOf(Architecture.X64, FileType.Exe));
            Assert.StartsWith("d2fa2f0d", await ChecksumOf(Architecture.X64, FileType.Zip));
            Assert.StartsWith("811a786a", await ChecksumOf(Architecture.Arm64, FileType.Exe));
        }
    }
}
