using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_Volume over System.Management, only the members used.
    /// </summary>
    public class Volume
    {
        private readonly ManagementObject _managementObject;

        public Volume(ManagementObject managementObject)
        {
            _managementObject = managementObject;
        }

        public static IEnumerable<Volume> GetInstances()
        {
            using var managementClass = new ManagementClass("Win32_Volume");
            return managementClass.GetInstances().Cast<ManagementObject>().Select(q => new Volume(q)).ToList();
        }

        public string? DriveLetter => (string?)_managementObject["DriveLetter"];

        public string? Label => (string?)_managementObject["Label"];

        public string? FileSystem => (string?)_managementObject["FileSystem"];

        public ulong Capacity => (ulong?)_managementObject["Capacity"] ?? 0;

        /// <summary>
        /// Mounts the volume at the directory, a drive letter such as "E:" included; WMI wants the
        /// trailing backslash, which is added where it is missing. Returns 0 on success.
        /// </summary>
        public uint AddMountPoint(string directory)
        {
            return (uint)_managementObject.InvokeMethod("AddMountPoint", new object[] { directory.EndsWith('\\') ? directory : directory + @"\" });
        }
    }
}
