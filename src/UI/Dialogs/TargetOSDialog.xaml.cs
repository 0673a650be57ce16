/*
 * Lets the user pick the Windows installation to work on. The list shows
 * App.targetSystem.WindowsList, and choosing an entry sets the target root at once, so Close needs
 * no dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.Shared.Lib.UI.Support;
using static MelsaRa.ShellConfig.Lib.TargetSystem;

namespace MelsaRa.ShellConfig.WinApp.UI.Dialogs;

/// <summary>
/// Interaction logic for TargetOSDialog.xaml
/// </summary>
public partial class TargetOSDialog : Window
{
    public TargetOSDialog()
    {
        InitializeComponent();
        WindowEx.CenterWindow(this);

        WindowsList.ItemsSource = App.targetSystem.WindowsList;
        SelectedOS.Text = App.targetSystem.TargetRoot;
    }

    private void WindowsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection gives null and fails this pattern, which leaves the target
        // unchanged.
        if (WindowsList.SelectedItem is not WindowsSystem system)
        {
            return;
        }

        App.targetSystem.SetTargetRoot(system.Fullpath);
        SelectedOS.Text = system.Fullpath;
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
