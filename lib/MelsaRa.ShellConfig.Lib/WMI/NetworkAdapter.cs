/*
 * Wraps Win32_NetworkAdapter instances and reads their properties from WMI on each access.
 * GetInstances builds the full list before the ManagementClass is disposed.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_NetworkAdapter over System.Management, only the members used.
    /// </summary>
    public class NetworkAdapter
    {
        private readonly ManagementObject _managementObject;

        public NetworkAdapter(ManagementObject managementObject)
        {
            _managementObject = managementObject;
        }

        public static IEnumerable<NetworkAdapter> GetInstances()
        {
            using var managementClass = new ManagementClass("Win32_NetworkAdapter");
            return managementClass.GetInstances().Cast<ManagementObject>().Select(q => new NetworkAdapter(q)).ToList();
        }

        /// <summary>
        /// Network.Scan pairs an adapter with its configuration by matching this Index.
        /// </summary>
        public uint Index => (uint)_managementObject["Index"];

        public string? Name => (string?)_managementObject["Name"];

        /// <summary>
        /// Reads as false when WMI reports no value.
        /// </summary>
        public bool PhysicalAdapter => (bool?)_managementObject["PhysicalAdapter"] ?? false;
    }
}
