/*
 * Supplies fixed checksum strings for SDK downloads, chosen from the asset's architecture and file
 * type, with no network or disk access involved.
 */
using System.Threading.Tasks;

namespace PriraRa.Installer.Services.Sdk
{
    public class StaticNet60100BinariesChecksumProvider : ISdkCheckSumProvider
    {
        /// <summary>
        /// Values for the Zip file type, one per architecture.
        /// </summary>
        private const string ChecksumX64Zip = "d2fa2f0d2b4550ac3408b924ab356add378af1d0f639623f0742e37f57b3f2b525d81f5d5c029303b6d95fed516b04a7b6c3a98f27f770fc8b4e76414cf41660";
        private const string ChecksumX86Zip = "22ea675797425bd4c65baecf4e0549b648377d74fd2df0d7bbbb2a5802160a7e13dcbb7877f12c7a77d08246bf3378846a20669c2b69db11a32a08ab7e722784";
        private const string ChecksumArm64Zip = "a785cab6ae75187fccdd8276e4c961cc7cf8ff03fd49fdc36d251560909a53b4f4767f94ca1f007a672e10f0053f87d33fdd107661f718f4e969c740970ba974";

        /// <summary>
        /// Values for the Exe file type, one per architecture.
        /// </summary>
        private const string ChecksumX64Exe = "a3bf940482214add94b20c741cf5b8b41467ec730073eed67dfdcf42ba8ad918d63d44322a29e8dd47e12dbf4617298ab3d331147f40efe21158ccf229fa2727";
        private const string ChecksumX86Exe = "8161389c3d4ffd9c7487a6be5f42634a20c0bec88ff07f4259ff1f085f1e776f5137570c336c9fbade17005ad5e656cfd4b5bab2c9bc941eece3d45a2a5eafac";
        private const string ChecksumArm64Exe = "811a786a433ced4bd6ea5b87016d066bf90972db00be021f752ba8d91a7cf732fc10c90d02553e7146023ea11be7bc36c5aac6b9009d5b9dd8493b3c4c7c8637";

        public async Task<string> GetSdkCheckSumAsync(SdkAsset asset)
        {
            // Awaits an already completed task, so the method finishes synchronously and its
            // returned task is already done.
            await TaskEx.FromResult<string>(null);

            // The six guarded cases cover X64, X86 and Arm64 each paired with Zip or Exe. For
            // example, an Arm64 asset with FileType.Exe returns ChecksumArm64Exe. Any other
            // architecture or file type falls to default and yields null, so callers must expect a
            // missing checksum.
            switch (asset.Architecture)
            {
                case Architecture.X64 when asset.FileType == FileType.Zip:
                    return ChecksumX64Zip;
                case Architecture.X64 when asset.FileType == FileType.Exe:
                    return ChecksumX64Exe;
                case Architecture.X86 when asset.FileType == FileType.Zip:
                    return ChecksumX86Zip;
                case Architecture.X86 when asset.FileType == FileType.Exe:
                    return ChecksumX86Exe;
                case Architecture.Arm64 when asset.FileType == FileType.Zip:
                    return ChecksumArm64Zip;
                case Architecture.Arm64 when asset.FileType == FileType.Exe:
                    return ChecksumArm64Exe;
                default:
                    return null;
            }
        }
    }
}
