namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// The architecture part of a package file name, for example "x64" in
    /// dotnet-sdk-6.0.100-win-x64.exe.
    /// </summary>
    public static class ArchitectureToString
    {
        public static string ToFileNamePart(Architecture architecture)
        {
            switch (architecture)
            {
                case Architecture.X64:
                    return "x64";
                case Architecture.Arm64:
                    return "arm64";
                default:
                    return "x86";
            }
        }
    }
}
