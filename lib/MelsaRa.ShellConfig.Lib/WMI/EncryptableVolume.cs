using System.Management;

namespace ROOT.CIMV2.SECURITY.MICROSOFTVOLUMEENCRYPTION.Win32
{
    /// <summary>
    /// Win32_EncryptableVolume (root\CIMV2\Security\MicrosoftVolumeEncryption) over
    /// System.Management, only the members used.
    /// </summary>
    public class EncryptableVolume
    {
        private readonly ManagementObject _managementObject;

        public EncryptableVolume(ManagementObject managementObject)
        {
            _managementObject = managementObject;
        }

        public static IEnumerable<EncryptableVolume> GetInstances()
        {
            var scope = new ManagementScope(@"root\CIMV2\Security\MicrosoftVolumeEncryption");
            using var managementClass = new ManagementClass(scope, new ManagementPath("Win32_EncryptableVolume"), null);
            return managementClass.GetInstances().Cast<ManagementObject>().Select(q => new EncryptableVolume(q)).ToList();
        }

        public string? DriveLetter => (string?)_managementObject["DriveLetter"];

        /// <summary>
        /// 0 unprotected, 1 protected, 2 unknown, which is what a locked volume reports.
        /// </summary>
        public uint ProtectionStatus => (uint?)_managementObject["ProtectionStatus"] ?? 0;

        /// <summary>
        /// Unlocks the volume with its recovery key; returns 0 on success, else the error code.
        /// </summary>
        public uint UnlockWithNumericalPassword(string numericalPassword)
        {
            return (uint)_managementObject.InvokeMethod("UnlockWithNumericalPassword", new object[] { numericalPassword });
        }
    }
}
