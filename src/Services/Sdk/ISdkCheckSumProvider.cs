/*
 * Declares an asynchronous lookup that returns a checksum string for a given SDK asset.
 */
using System.Threading.Tasks;
using PriraRa.Installer.Models;

namespace PriraRa.Installer.Services.Sdk
{
    public interface ISdkCheckSumProvider
    {
        Task<string> GetSdkCheckSumAsync(SdkAsset asset);
    }
}
