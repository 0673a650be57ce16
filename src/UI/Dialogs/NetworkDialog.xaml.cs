/*
 * Scans for wireless networks and lists the physical network adapters. The user can join a WPA2
 * network, or set an adapter to DHCP or a static address. The constructor starts the scan on a
 * worker thread, which hands its results to the UI through the Dispatcher. Choosing an adapter
 * fills the address fields from its WMI configuration and enables or disables them by mode. Apply
 * writes the chosen mode back. Scan results and adapters come from the shared App.network.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using ManagedNativeWifi;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;
using static MelsaRa.ShellConfig.Lib.Network;
using MelsaRa.Shared.Lib.UI.Support;
using ROOT.CIMV2.Win32;
using System.Threading;

namespace MelsaRa.ShellConfig.WinApp.UI.Dialogs;

/// <summary>
/// Interaction logic for NetworkDialog.xaml
/// </summary>
public partial class NetworkDialog : Window
{
    /// <summary>
    /// Runs the single scan that the constructor starts.
    /// </summary>
    public Thread rescanThread;

    public ObservableCollection<string> Networks { get; set; } = new ObservableCollection<string>();

    public NetworkDialog()
    {
        InitializeComponent();
        WindowEx.CenterWindow(this);

        // The scan and the SSID query run off the UI thread. Only the control assignments go
        // through Dispatcher.Invoke, because WPF controls may only be touched on the thread that
        // owns them.
        rescanThread = new Thread(() =>
        {
            App.network.Scan();
            // Networks is replaced rather than filled, so the list shows the new items only
            // through the ItemsSource assigned below.
            Networks = new ObservableCollection<string>(
                App.network.NetworkIdentifiersSSID.Select(q => q.Ssid.ToString())
            );
            Dispatcher.Invoke(() =>
            {
                WlanSSIDs.ItemsSource = Networks;
                // Only adapters whose Adapter reports PhysicalAdapter are listed; a null Adapter
                // counts as false. Setting SelectedIndex to 0 raises SelectionChanged, which loads
                // the first adapter's settings into the fields.
                AvailableNetworkDevices.ItemsSource = App.network.NetworkDevices.Where(q => q.Adapter?.PhysicalAdapter ?? false);
                AvailableNetworkDevices.SelectedIndex = 0;
            });
        });

        rescanThread.Start();
    }
    private void Connect_Click(object sender, RoutedEventArgs e)
    {
        if (!(WlanSSIDs.SelectedItem is string identifier))
        {
            MessageBox.Show("Please select a network to connect to.");
            return;
        }

        // The password box content is the WPA2 key. Any nonzero result is shown as a failure, and
        // the dialog closes either way.
        var result = App.network.ConnectToWireless(identifier, "wpa2", Wpa2Key.Password);

        if (result != 0)
        {
            MessageBox.Show($"Failed to connect to network. {result}");
        }

        Close();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void AvailableNetworkDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (AvailableNetworkDevices.SelectedItem is not NetworkDeviceConfig device)
        {
            return;
        }

        // If an adapter has no WMI configuration, the fields keep their current values.
        if (device?.Configuration is not NetworkAdapterConfiguration config)
        {
            return;
        }

        // The handler is called directly as well as checking the button, so the fields' enabled
        // state also follows when the button was already checked and Checked is not raised again.
        if (config.DHCPEnabled)
        {
            Automatic.IsChecked = true;
            Automatic_Checked(this, new RoutedEventArgs());
        }
        else
        {
            Manual.IsChecked = true;
            Manual_Checked(this, new RoutedEventArgs());
        }

        // Each WMI array may be null or empty; only its first entry is shown, for example the
        // first of several DNS servers.
        if (config.IPAddress != null && config.IPAddress.Count() > 0) { ClientIpAddress.Address = config.IPAddress[0]; }
        if (config.IPSubnet != null && config.IPSubnet.Count() > 0) { ClientIpSubnet.Address = config.IPSubnet[0]; }
        if (config.DefaultIPGateway != null && config.DefaultIPGateway.Count() > 0) { ClientIpGateway.Address = config.DefaultIPGateway[0]; }
        if (config.DNSServerSearchOrder != null && config.DNSServerSearchOrder.Count() > 0) { ClientIpDNS.Address = config.DNSServerSearchOrder[0]; }
    }

    private void Automatic_Checked(object sender, RoutedEventArgs e)
    {
        // Each field is null-checked, so this handler can run before the fields exist.
        if (ClientIpAddress != null) { ClientIpAddress.IsEnabled = false; }
        if (ClientIpSubnet != null) { ClientIpSubnet.IsEnabled = false; }
        if (ClientIpGateway != null) { ClientIpGateway.IsEnabled = false; }
        if (ClientIpDNS != null) { ClientIpDNS.IsEnabled = false; }
    }

    private void Manual_Checked(object sender, RoutedEventArgs e)
    {
        if (ClientIpAddress != null) { ClientIpAddress.IsEnabled = true; }
        if (ClientIpSubnet != null) { ClientIpSubnet.IsEnabled = true; }
        if (ClientIpGateway != null) { ClientIpGateway.IsEnabled = true; }
        if (ClientIpDNS != null) { ClientIpDNS.IsEnabled = true; }
    }

    private void Apply_Click(object sender, RoutedEventArgs e)
    {
        if (AvailableNetworkDevices.SelectedItem is not NetworkDeviceConfig device)
        {
            return;
        }

        if (device?.Configuration is not NetworkAdapterConfiguration config)
        {
            return;
        }

        // The two radio buttons are checked separately; if neither is checked, nothing is written.
        if (Automatic.IsChecked ?? false)
        {
            config.EnableDHCP();
        }

        if (Manual.IsChecked ?? false)
        {
            // Static mode sets one address with its subnet, one gateway with metric 1, and one DNS
            // server, all taken from the four fields.
            config.EnableStatic(new string[] { ClientIpAddress.Address }, new string[] { ClientIpSubnet.Address });
            config.SetGateways(new string[] { ClientIpGateway.Address }, new ushort[] { 1 });
            config.SetDNSServerSearchOrder(new string[] { ClientIpDNS.Address });
        }
    }
}
