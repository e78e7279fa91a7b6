/*
 * Aims the shared Experts-folder search at the current user's roaming application data folder,
 * read each time BasePath is accessed.
 */
using System;

namespace PriraRa.Installer.Services.Mt
{
    public class RoamingEaPathProvider : EaPathProviderBase, IEaPathProvider
    {
        public RoamingEaPathProvider(Channel<string> channel) : base(channel)
        {
        }
        protected override string BasePath => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    }
}
