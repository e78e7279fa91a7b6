/*
 * Points the shared Experts-folder search at the root directory of one drive, handing the channel
 * to the base class.
 */
using System.IO;

namespace PriraRa.Installer.Services.Mt
{
    public class AllFoldersEaPathProvider : EaPathProviderBase, IEaPathProvider
    {
        public AllFoldersEaPathProvider(DriveInfo drive, Channel<string> channel) : base(channel)
        {
            BasePath = drive.RootDirectory.FullName;
        }
        protected override string BasePath { get; }
    }
}
