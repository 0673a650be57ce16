/*
 * Wraps one encryptable volume for the BitLocker list, reading its drive letter and protection
 * status from the wrapped object on each access.
 */
using ROOT.CIMV2.SECURITY.MICROSOFTVOLUMEENCRYPTION.Win32;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// One volume in the BitLocker list.
    /// </summary>
    public class BitlockerDrive
    {
        public BitlockerDrive(EncryptableVolume encryptableVolume)
        {
            EncryptableVolume = encryptableVolume;
        }

        public EncryptableVolume EncryptableVolume { get; }

        public string? DriveLetter => EncryptableVolume.DriveLetter;

        public uint ProtectionStatus => EncryptableVolume.ProtectionStatus;
    }
}
