namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// The file name extension of a package type, dot included.
    /// </summary>
    public static class FileTypeToString
    {
        public static string ToExtension(FileType fileType)
        {
            return fileType == FileType.Zip ? ".zip" : ".exe";
        }
    }
}
