/*
 * Declares an asynchronous lookup that returns a URL string for a given SDK asset.
 */
using System.Threading.Tasks;
using PriraRa.Installer.Models;

namespace PriraRa.Installer.Services.Sdk
{
    public interface ISdkUrlProvider
    {
        Task<string> GetSdkUrlAsync(SdkAsset asset);
    }
}
