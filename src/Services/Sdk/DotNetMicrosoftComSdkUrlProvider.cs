using System.Threading.Tasks;
using PriraRa.Installer.ViewModels.Base.Extensions;

namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// Looks for the package on the builds.dotnet.microsoft.com feed. The feed keeps it under a
    /// title-cased type folder, for example "Sdk".
    /// </summary>
    public class DotNetMicrosoftComSdkUrlProvider : SdkUrlProviderBase, ISdkUrlProvider
    {
        public Task<string> GetSdkUrlAsync(SdkAsset asset)
        {
            return FindWorkingSdkWebPathAsync(
                $"https://builds.dotnet.microsoft.com/dotnet/{asset.Type.ToTitleCase()}/{asset.Version}/{asset.Name}");
        }
    }
}
