using System.Threading.Tasks;
using PriraRa.Installer.ViewModels.Base.Extensions;

namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// Looks for the package on the CDN feeds that dotnet-install.ps1 tries, in its order. The
    /// feeds keep it under a title-cased type folder, for example "Sdk".
    /// </summary>
    public class DotNetInstallPs1SdkUrlProvider : SdkUrlProviderBase, ISdkUrlProvider
    {
        public Task<string> GetSdkUrlAsync(SdkAsset asset)
        {
            return FindWorkingSdkWebPathAsync(
                $"https://dotnetcli.azureedge.net/dotnet/{asset.Type.ToTitleCase()}/{asset.Version}/{asset.Name}",
                $"https://dotnetbuilds.azureedge.net/public/{asset.Type.ToTitleCase()}/{asset.Version}/{asset.Name}");
        }
    }
}
