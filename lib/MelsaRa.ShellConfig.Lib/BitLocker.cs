using System.Collections.ObjectModel;
using System.Management;
using ROOT.CIMV2.SECURITY.MICROSOFTVOLUMEENCRYPTION.Win32;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The volumes BitLocker can encrypt (WMI Win32_EncryptableVolume).
    /// </summary>
    public class BitLocker : Base
    {
        /// <summary>
        /// Refilled in place by Scan, since views bind it once.
        /// </summary>
        public ObservableCollection<BitlockerDrive> Drives { get; } = new ObservableCollection<BitlockerDrive>();

        public override void Scan()
        {
            Drives.Clear();
            try
            {
                foreach (var volume in EncryptableVolume.GetInstances())
                {
                    Drives.Add(new BitlockerDrive(volume));
                }
            }
            catch (ManagementException ex) when (ex.ErrorCode is ManagementStatus.InvalidNamespace or ManagementStatus.InvalidClass)
            {
                // A Windows PE without the BitLocker provider has no encryptable volumes.
            }

            _onFinished?.Invoke();
        }
    }
}
