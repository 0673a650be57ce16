/*
 * Lets the user pick an unused drive letter and mounts the given partition there. The constructor
 * lists each letter A–Z that no current drive starts with. OK adds "<letter>:" as a mount point
 * and returns true; Cancel returns false.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;
using static MelsaRa.ShellConfig.Lib.Partition;
using MelsaRa.Shared.Lib.UI.Support;
using ROOT.CIMV2.Win32;

namespace MelsaRa.ShellConfig.WinApp.UI.Dialogs;

/// <summary>
/// Interaction logic for AssignDialog.xaml
/// </summary>
public partial class AssignDialog : Window
{
    public PartitionEntry PartitionEntry { get; }

    public AssignDialog(PartitionEntry partitionEntry)
    {
        InitializeComponent();
        WindowEx.CenterWindow(this);

        for (var letter = 'A'; letter <= 'Z'; letter++)
        {
            // DriveInfo names look like "C:\", so the first character is the drive letter. With C
            // and D present, the list holds A, B and E through Z.
            if (!DriveInfo.GetDrives().Any(d => d.Name[0] == letter))
            {
                DrivesList.Items.Add(letter);
            }
        }

        PartitionEntry = partitionEntry;
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        // If no letter is selected, OK does nothing and the dialog stays open.
        if (DrivesList.SelectedItem is not char letter)
        {
            return;
        }

        // When Partition is null, no mount point is added, but the dialog still closes with true.
        PartitionEntry.Partition?.AddMountPoint($"{letter}:");

        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
