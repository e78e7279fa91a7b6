namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// One downloadable package variant: its feed folder, version, file name, architecture and
    /// package type.
    /// </summary>
    public class SdkAsset
    {
        public SdkAsset(string type, string version, string name, Architecture architecture, FileType fileType)
        {
            Type = type;
            Version = version;
            Name = name;
            Architecture = architecture;
            FileType = fileType;
        }

        public string Type { get; }
        public string Version { get; }
        public string Name { get; }
        public Architecture Architecture { get; }
        public FileType FileType { get; }
    }
}
