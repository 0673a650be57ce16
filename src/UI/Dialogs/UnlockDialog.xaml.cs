using System.Windows;
using MelsaRa.ShellConfig.Lib;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.ShellConfig.WinApp.UI.Dialogs;

/// <summary>
/// Interaction logic for UnlockDialog.xaml
/// </summary>
public partial class UnlockDialog : Window
{
    public BitlockerDrive Drive { get; }

    public UnlockDialog(BitlockerDrive drive)
    {
        InitializeComponent();
        WindowEx.CenterWindow(this);

        Drive = drive;
    }

    private void Unlock_Click(object sender, RoutedEventArgs e)
    {
        // Any result but 0 is an error; the dialog stays open so the key can be corrected.
        var result = Drive.EncryptableVolume.UnlockWithNumericalPassword(RecoveryKey.Text);
        if (result != 0)
        {
            MessageBoxEx.Show($"0x{result:X8}", Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
