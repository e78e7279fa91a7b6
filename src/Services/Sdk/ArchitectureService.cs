/*
 * Maps the machine's processor architecture, read through the Win32 GetNativeSystemInfo call, onto
 * one of three Architecture values. The native call fills a SYSTEM_INFO structure, and only its
 * architecture code is then inspected.
 */
using System;
using System.Runtime.InteropServices;

namespace PriraRa.Installer.Services.Sdk
{
    /// <summary>
    /// Reads the processor architecture of the machine, not of this process, so a 32-bit process on
    /// a 64-bit Windows still selects the 64-bit package.
    /// </summary>
    public class ArchitectureService
    {
        public Architecture GetArchitecture()
        {
            GetNativeSystemInfo(out var systemInfo);

            // Any code other than the two listed, including one this switch does not know, falls
            // through to X86.
            switch ((PROCESSOR_TYPE)systemInfo.wProcessorArchitecture)
            {
                case PROCESSOR_TYPE.PROCESSOR_ARCHITECTURE_AMD64:
                    return Architecture.X64;
                case PROCESSOR_TYPE.PROCESSOR_ARCHITECTURE_ARM64:
                    return Architecture.Arm64;
                default:
                    return Architecture.X86;
            }
        }

        [DllImport("kernel32.dll")]
        private static extern void GetNativeSystemInfo(out SYSTEM_INFO lpSystemInfo);

        /// <summary>
        /// The native call writes the whole structure, so every field must stay in Win32 order even
        /// though only the first is read. The IntPtr and UIntPtr fields take the pointer width of
        /// the running process, which keeps the size right for both 32-bit and 64-bit builds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_INFO
        {
            /// <summary>
            /// Together with wReserved, this overlays the native union's dwOemId.
            /// </summary>
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }
    }
}
