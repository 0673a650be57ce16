/*
 * Lists partitions from the shared partition scanner and opens an AssignDialog for the selected
 * entry; when the dialog returns true, both the partition and target-system data are rescanned.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;

namespace MelsaRa.ShellConfig.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for Drives.xaml
    /// </summary>
    public partial class Drives : UserControl
    {
        public Drives()
        {
            InitializeComponent();
            DrivesView.ItemsSource = App.partition.Partitions;

        }
        

        private void Assign_Click(object sender, RoutedEventArgs e)
        {
            var entry = (MelsaRa.ShellConfig.Lib.Partition.PartitionEntry)DrivesView.SelectedItem;
            if (entry == null)
                return;
            var dialog = new AssignDialog(entry);
            if (dialog.ShowDialog()== true)
            {
                App.partition.Scan();
                App.targetSystem.Scan();
            }
        }

        
    }
}
