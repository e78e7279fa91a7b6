using System.Threading.Tasks;
using PriraRa.Installer.ViewModels.Base.Extensions;

namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// Looks for the package on the blob feed that the dotnet-install scripts use for a local
    /// install. The feed keeps it under a title-cased type folder, for example "Sdk".
    /// </summary>
    public class DotNetInstallLocalSdkUrlProvider : SdkUrlProviderBase, ISdkUrlProvider
    {
        public Task<string> GetSdkUrlAsync(SdkAsset asset)
        {
            return FindWorkingSdkWebPathAsync(
                $"https://dotnetcli.blob.core.windows.net/dotnet/{asset.Type.ToTitleCase()}/{asset.Version}/{asset.Name}");
        }
    }
}
