/*
 * Declares enums for a target architecture, a file type and processor types. Only the processor
 * enum sets explicit numbers, so casting an integer to it picks a member by value.
 */
namespace PriraRa.Installer.Services.Sdk
{
    public enum Architecture
    {
        X86,
        X64,
        Arm64
    }    

    public enum FileType { Zip, Exe }

    public enum PROCESSOR_TYPE
    {
        PROCESSOR_ARCHITECTURE_AMD64 = 9,
        PROCESSOR_ARCHITECTURE_ARM = 5,
        PROCESSOR_ARCHITECTURE_ARM64 = 12,
        PROCESSOR_ARCHITECTURE_IA64 = 6,
        PROCESSOR_ARCHITECTURE_INTEL = 0,
        PROCESSOR_ARCHITECTURE_UNKNOWN = 65535
    }
}
