/*
 * Declares an asynchronous search for paths that can be cancelled. The task returns no result.
 */
using System.Threading.Tasks;

namespace PriraRa.Installer.Services.Mt
{
    public interface IEaPathProvider
    {
        Task FindEaPathsAsync(System.Threading.CancellationToken cancellationToken);
    }
}
