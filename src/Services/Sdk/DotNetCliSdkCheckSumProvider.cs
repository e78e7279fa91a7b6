using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PriraRa.Installer.ViewModels.Base.Extensions;

namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// Reads the SHA-512 checksum that the feed publishes beside each package as {name}.sha512.
    /// </summary>
    public class DotNetCliSdkCheckSumProvider : ISdkCheckSumProvider
    {
        /// <summary>
        /// Returns the first word of the checksum file, which is the hash. Failures are logged and
        /// give null.
        /// </summary>
        public async Task<string> GetSdkCheckSumAsync(SdkAsset asset)
        {
            try
            {
                using (var client = new WebClient())
                {
                    var body = await client.DownloadStringTaskAsync(
                        $"https://dotnetcli.blob.core.windows.net/dotnet/{asset.Type.ToTitleCase()}/{asset.Version}/{asset.Name}.sha512");

                    return body.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                }
            }
            catch (Exception exception)
            {
                Logger.Log(exception);
                return null;
            }
        }
    }
}
