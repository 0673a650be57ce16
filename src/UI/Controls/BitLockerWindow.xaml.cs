/*
 * Lists BitLocker drives from the shared scanner and lets the user unlock the selected one through
 * a dialog; after a successful dialog, the BitLocker and target-system scans are both repeated.
 */
using ROOT.CIMV2.SECURITY.MICROSOFTVOLUMEENCRYPTION.Win32;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;

namespace MelsaRa.ShellConfig.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for BitLockerWindow.xaml
    /// </summary>
    public partial class BitLockerWindow : UserControl
    {
        public BitLockerWindow()
        {
            InitializeComponent();
            BitlockerView.ItemsSource = App.bitLocker.Drives;
        }

        private void Unlock_Click(object sender, RoutedEventArgs e)
        {
            var entry = (MelsaRa.ShellConfig.Lib.BitlockerDrive)BitlockerView.SelectedItem;
            if (entry == null)
                return;
            var volume = entry.EncryptableVolume;
            if (volume == null)
                return;
            // Only volumes whose ProtectionStatus is 2 reach the dialog; any other value, no
            // selection or a missing volume makes the click do nothing.
            if (volume.ProtectionStatus != 2)
                return;
            var dialog = new UnlockDialog(entry);
            if (dialog.ShowDialog()== true)
            {
                App.bitLocker.Scan();
                App.targetSystem.Scan();
            }
        }

    }
}
