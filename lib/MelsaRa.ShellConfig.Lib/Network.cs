using System.ComponentModel;
using System.Xml.Linq;
using ManagedNativeWifi;
using ROOT.CIMV2.Win32;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The network adapters with their IP configuration (WMI), and the Wi-Fi networks in range.
    /// </summary>
    public class Network : Base
    {
        private const uint ERROR_NOT_FOUND = 1168;

        public List<NetworkDeviceConfig> NetworkDevices { get; private set; } = new List<NetworkDeviceConfig>();

        public List<AvailableNetworkPack> NetworkIdentifiersSSID { get; private set; } = new List<AvailableNetworkPack>();

        /// <summary>
        /// Replaces the lists rather than clearing them, since the dialog scans on a worker thread.
        /// </summary>
        public override void Scan()
        {
            var configurations = NetworkAdapterConfiguration.GetInstances();
            NetworkDevices = NetworkAdapter.GetInstances()
                .Select(adapter => new NetworkDeviceConfig(adapter, configurations.FirstOrDefault(q => q.Index == adapter.Index)))
                .ToList();

            try
            {
                NetworkIdentifiersSSID = NativeWifi.EnumerateAvailableNetworks().DistinctBy(q => (q.InterfaceId, q.Ssid.ToString())).ToList();
            }
            catch (Exception ex) when (ex is DllNotFoundException or Win32Exception)
            {
                // A Windows PE without the WLAN service has no networks in range.
                NetworkIdentifiersSSID = new List<AvailableNetworkPack>();
            }

            _onFinished?.Invoke();
        }

        /// <summary>
        /// Puts a profile for the network with that key on the wireless interface that sees it and
        /// connects; returns 0 on success, else the error code.
        /// </summary>
        public uint ConnectToWireless(string ssid, string authentication, string key)
        {
            var network = NetworkIdentifiersSSID.FirstOrDefault(q => q.Ssid.ToString() == ssid);
            if (network == null)
            {
                return ERROR_NOT_FOUND;
            }

            var result = NativeWifi.SetProfile(network.InterfaceId, CreateProfile(ssid, authentication, key));
            return result != 0 ? result : NativeWifi.ConnectNetwork(network.InterfaceId, ssid);
        }

        /// <summary>
        /// The WLAN profile for a personal (pre-shared key) network, named after its SSID, e.g.
        /// authentication "wpa2" gives WPA2PSK with AES.
        /// </summary>
        internal static string CreateProfile(string ssid, string authentication, string key)
        {
            XNamespace ns = "http://www.microsoft.com/networking/WLAN/profile/v1";
            return new XElement(ns + "WLANProfile",
                new XElement(ns + "name", ssid),
                new XElement(ns + "SSIDConfig", new XElement(ns + "SSID", new XElement(ns + "name", ssid))),
                new XElement(ns + "connectionType", "ESS"),
                new XElement(ns + "connectionMode", "auto"),
                new XElement(ns + "MSM", new XElement(ns + "security",
                    new XElement(ns + "authEncryption",
                        new XElement(ns + "authentication", authentication.ToUpperInvariant() + "PSK"),
                        new XElement(ns + "encryption", "AES"),
                        new XElement(ns + "useOneX", "false")),
                    new XElement(ns + "sharedKey",
                        new XElement(ns + "keyType", "passPhrase"),
                        new XElement(ns + "protected", "false"),
                        new XElement(ns + "keyMaterial", key))))).ToString();
        }

        public class NetworkDeviceConfig
        {
            public NetworkDeviceConfig(NetworkAdapter adapter, NetworkAdapterConfiguration? configuration)
            {
                Adapter = adapter;
                Configuration = configuration;
            }

            public NetworkAdapter Adapter { get; }

            public NetworkAdapterConfiguration? Configuration { get; }
        }
    }
}
