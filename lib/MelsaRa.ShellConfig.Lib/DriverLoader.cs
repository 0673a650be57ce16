using System.Management;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The devices of this machine by PnP class (WMI Win32_PnPEntity), and driver installation.
    /// </summary>
    public class DriverLoader : Base
    {
        /// <summary>
        /// The key of the devices that have no class because they have no driver.
        /// </summary>
        public const string NoDriverClass = "Other devices";

        public Dictionary<string, List<Device>> PnPClassNames_Device { get; } = new Dictionary<string, List<Device>>();

        public override void Scan()
        {
            PnPClassNames_Device.Clear();
            foreach (var entity in GetPnPEntities())
            {
                var pnpClass = (string?)entity["PNPClass"] ?? NoDriverClass;
                if (!PnPClassNames_Device.TryGetValue(pnpClass, out var devices))
                {
                    devices = PnPClassNames_Device[pnpClass] = new List<Device>();
                }

                devices.Add(new Device
                {
                    Name = (string?)entity["Name"] ?? string.Empty,
                    HardwareIDs = (string[]?)entity["HardwareID"],
                    Driver = new DeviceDriver { Description = (string?)entity["Description"], Status = (string?)entity["Status"] },
                });
            }

            _onFinished?.Invoke();
        }

        /// <summary>
        /// The name of the present device that reports the hardware ID; the ID itself where none
        /// does.
        /// </summary>
        public static string? GetFriendlyName(string? hardwareId)
        {
            if (hardwareId == null)
            {
                return null;
            }

            var entity = GetPnPEntities().FirstOrDefault(q => ((string[]?)q["HardwareID"])?.Contains(hardwareId, StringComparer.OrdinalIgnoreCase) == true);
            return (string?)entity?["Name"] ?? hardwareId;
        }

        /// <summary>
        /// Installs the INF for the devices with the hardware ID.
        /// </summary>
        public static void UpdateDriver(string hardwareId, string infPath, out bool success)
        {
            success = NativeMethods.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, hardwareId, infPath, NativeMethods.INSTALLFLAG_FORCE, out _);
        }

        private static List<ManagementObject> GetPnPEntities()
        {
            using var managementClass = new ManagementClass("Win32_PnPEntity");
            return managementClass.GetInstances().Cast<ManagementObject>().ToList();
        }

        public class Device
        {
            public string Name { get; init; } = string.Empty;

            /// <summary>
            /// As Windows reports them; null where it reports none.
            /// </summary>
            public string[]? HardwareIDs { get; init; }

            public DeviceDriver? Driver { get; init; }
        }

        public class DeviceDriver
        {
            public string? Description { get; init; }

            public string? Status { get; init; }
        }
    }
}
