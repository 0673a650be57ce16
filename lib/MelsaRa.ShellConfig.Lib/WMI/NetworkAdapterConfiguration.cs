/*
 * Reads and changes network adapters' IP settings through WMI. GetInstances wraps each
 * Win32_NetworkAdapterConfiguration object. The properties read values from the wrapped object on
 * each access. Each method invokes the WMI method of the same name on that object, passes its
 * arguments in the order that method declares and unboxes its uint result.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_NetworkAdapterConfiguration over System.Management, only the members used. The
    /// address lists are empty, never null, where WMI has none. The methods return WMI's result,
    /// 0 on success.
    /// </summary>
    public class NetworkAdapterConfiguration
    {
        private readonly ManagementObject _managementObject;

        public NetworkAdapterConfiguration(ManagementObject managementObject)
        {
            _managementObject = managementObject;
        }

        public static IEnumerable<NetworkAdapterConfiguration> GetInstances()
        {
            using var managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
            // ToList runs the enumeration now, while managementClass is still open; a deferred
            // Select would only be enumerated after the using declaration had disposed it.
            return managementClass.GetInstances().Cast<ManagementObject>().Select(q => new NetworkAdapterConfiguration(q)).ToList();
        }

        public uint Index => (uint)_managementObject["Index"];

        /// <summary>
        /// A null DHCPEnabled reads as false instead of failing the cast.
        /// </summary>
        public bool DHCPEnabled => (bool?)_managementObject["DHCPEnabled"] ?? false;

        public string[] IPAddress => (string[]?)_managementObject["IPAddress"] ?? Array.Empty<string>();

        public string[] IPSubnet => (string[]?)_managementObject["IPSubnet"] ?? Array.Empty<string>();

        public string[] DefaultIPGateway => (string[]?)_managementObject["DefaultIPGateway"] ?? Array.Empty<string>();

        public string[] DNSServerSearchOrder => (string[]?)_managementObject["DNSServerSearchOrder"] ?? Array.Empty<string>();

        public uint EnableDHCP()
        {
            // EnableDHCP takes no arguments, hence null for the parameter array.
            return (uint)_managementObject.InvokeMethod("EnableDHCP", null);
        }

        public uint EnableStatic(string[] ipAddress, string[] subnetMask)
        {
            // The two arrays pair up by position, so the first mask belongs to the first address.
            return (uint)_managementObject.InvokeMethod("EnableStatic", new object[] { ipAddress, subnetMask });
        }

        public uint SetGateways(string[] defaultIPGateway, ushort[] gatewayCostMetric)
        {
            // Each cost metric likewise belongs to the gateway at the same position.
            return (uint)_managementObject.InvokeMethod("SetGateways", new object[] { defaultIPGateway, gatewayCostMetric });
        }

        public uint SetDNSServerSearchOrder(string[] dnsServerSearchOrder)
        {
            return (uint)_managementObject.InvokeMethod("SetDNSServerSearchOrder", new object[] { dnsServerSearchOrder });
        }
    }
}
