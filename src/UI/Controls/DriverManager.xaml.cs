/*
 * Shows detected devices grouped by class name in a tree and lets the user install a driver from
 * an .inf file for the selected device. Refresh rescans the shared driver loader and rebuilds the
 * tree from its class-to-device dictionary, skipping a fixed list of classes. Selection changes
 * call UpdateButtons, which fills the info grid, and Load_Click updates the driver, waits and
 * refreshes. MenuItem is the node type for both tree levels.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace MelsaRa.ShellConfig.WinApp.UI.Controls
{
    /// <summary>
    /// Interaction logic for DriverManager.xaml
    /// </summary>
    public partial class DriverManager : System.Windows.Controls.UserControl
    {
        public DriverManager()
        {
            InitializeComponent();
            Refresh();
        }

        /// <summary>
        /// Clears and rebuilds every node on each call, so the current selection is lost. Class
        /// names are compared case-insensitively against the exclusion list, e.g. "mouse" is
        /// skipped just like "Mouse".
        /// </summary>
        private void Refresh()
        {
            App.driverLoader.Scan();
            trvMenu.Items.Clear();
            foreach (var key in App.driverLoader.PnPClassNames_Device.Keys)
            {
                if (key.Equals("Processor", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("PrintQueue", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("System", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("SoftwareDevice", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Keyboard", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Volume", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("DiskDrive", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Mouse", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("HIDClass", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Monitor", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Firmware", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("VolumeSnapshot", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Software", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("Computer", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("DellInstrumentation", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("SecurityDevices", StringComparison.InvariantCultureIgnoreCase) ||
                    key.Equals("AudioEndpoint", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                var menuitem = new MenuItem() { Title = key };
                trvMenu.Items.Add(menuitem);
                foreach (var device in App.driverLoader.PnPClassNames_Device[key])
                {
                    var item = new MenuItem() { Title = device.Name, Device = device };
                    menuitem.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns a device only for device leaves; class nodes have a null Device, so selecting a
        /// class heading gives null, just as no selection does.
        /// </summary>
        private MelsaRa.ShellConfig.Lib.DriverLoader.Device? GetSelectedDevice()
        {
            var item = trvMenu.SelectedItem as MenuItem;
            if (item == null)
                return null;
            if (item.Device == null)
                return null;
            return item.Device;
        }

        private void trvMenu_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateButtons();
        }
        /// <summary>
        /// With no device selected, the info grid is hidden and loading is disabled; otherwise the
        /// texts come from the device's driver and from the friendly name of its first hardware ID.
        /// </summary>
        private void UpdateButtons()
        {
            var selectedDevice = GetSelectedDevice();
            if (selectedDevice == null)
            {
                DriverInfoGrid.Visibility = Visibility.Hidden;
                LoadDriver.IsEnabled = false;
            }
            else
            {
                DriverInfoGrid.Visibility = Visibility.Visible;
                LoadDriver.IsEnabled = true;
                Driver.Text = selectedDevice?.Driver?.Description;
                Status.Text = selectedDevice?.Driver?.Status;
                Device.Text = MelsaRa.ShellConfig.Lib.DriverLoader.GetFriendlyName(selectedDevice?.HardwareIDs?.First());
            }
        }

        /// <summary>
        /// Opens a file dialog limited to existing .inf files starting in X:\ and passes the first
        /// hardware ID and the chosen path to UpdateDriver, ignoring its out value. It then sleeps
        /// 3000 ms on the UI thread, leaving the window unresponsive, before rescanning.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            var selectedDevice = GetSelectedDevice();
            if (selectedDevice == null)
                return;
            OpenFileDialog dialog = new OpenFileDialog()
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".inf",
                Filter = "INF (.inf)|*.inf",
                InitialDirectory = @"x:\",

            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                var id = selectedDevice?.HardwareIDs?.First();
                if (id == null)
                    return;
                MelsaRa.ShellConfig.Lib.DriverLoader.UpdateDriver(id, dialog.FileName, out _);
                System.Threading.Thread.Sleep(3000);
                Refresh();
            }
        }

        /// <summary>
        /// Runs when the control loads, so the grid starts hidden and the button disabled until a
        /// device is selected.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }
    }

    /// <summary>
    /// Title is the class or device name; Items holds children and stays empty for device leaves,
    /// and as an ObservableCollection it lets the tree pick up added children.
    /// </summary>
    public class MenuItem
    {
        public string Title { get; set; } = string.Empty;
        public MenuItem()
        {
            Items = new ObservableCollection<MenuItem>();
        }
        public MelsaRa.ShellConfig.Lib.DriverLoader.Device? Device { get; set; }
        public ObservableCollection<MenuItem> Items { get; set; }
    }
}
