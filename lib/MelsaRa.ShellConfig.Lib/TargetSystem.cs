using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using Microsoft.Win32;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The Windows installations on this machine's drives, other than the running system.
    /// </summary>
    public class TargetSystem : Base
    {
        /// <summary>
        /// Refilled in place by Scan, since views bind it once.
        /// </summary>
        public ObservableCollection<WindowsSystem> WindowsList { get; } = new ObservableCollection<WindowsSystem>();

        /// <summary>
        /// The Windows folder of the chosen system.
        /// </summary>
        public string? TargetRoot { get; private set; }

        public override void Scan()
        {
            WindowsList.Clear();

            var runningSystemRoot = Path.GetPathRoot(Environment.SystemDirectory);
            using var localKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\MountedDevices");
            var localRecords = ReadMountedDevices(localKey);
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady || string.Equals(drive.Name, runningSystemRoot, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var windowsFolder = Path.Combine(drive.Name, "Windows");
                if (File.Exists(Path.Combine(windowsFolder, @"System32\config\SOFTWARE")) && File.Exists(Path.Combine(windowsFolder, @"System32\config\SYSTEM")))
                {
                    WindowsList.Add(new WindowsSystem(windowsFolder, localRecords));
                }
            }

            _onFinished?.Invoke();
        }

        public void SetTargetRoot(string path)
        {
            TargetRoot = path;
        }

        /// <summary>
        /// Opens a key of a hive file without loading the hive into this system's registry, and
        /// closes both after the read.
        /// </summary>
        private static T ReadOfflineHive<T>(string hiveFile, string subKeyName, Func<RegistryKey?, T> read)
        {
            var error = NativeMethods.RegLoadAppKey(hiveFile, out var handle, NativeMethods.KEY_READ, 0, 0);
            if (error != 0)
            {
                throw new Win32Exception(error, hiveFile);
            }

            using var key = RegistryKey.FromHandle(handle);
            using var subKey = key.OpenSubKey(subKeyName);
            return read(subKey);
        }

        private static IEnumerable<(string Name, byte[] Record)> ReadMountedDevices(RegistryKey? mountedDevicesKey)
        {
            if (mountedDevicesKey == null)
            {
                return Array.Empty<(string, byte[])>();
            }

            return mountedDevicesKey.GetValueNames()
                .Select(name => (Name: name, Record: mountedDevicesKey.GetValue(name) as byte[]))
                .Where(q => q.Record != null)
                .Select(q => (q.Name, q.Record!))
                .ToList();
        }

        public class WindowsSystem
        {
            /// <summary>
            /// Gives the title of a Windows build number; set by the application.
            /// </summary>
            public static Func<string, string>? GetWindowsTitleCallback;

            /// <summary>
            /// localRecords: the running system's MountedDevices records.
            /// </summary>
            public WindowsSystem(string fullpath, IEnumerable<(string Name, byte[] Record)> localRecords)
            {
                Fullpath = fullpath;

                var config = Path.Combine(fullpath, @"System32\config");
                var build = ReadOfflineHive(Path.Combine(config, "SOFTWARE"), @"Microsoft\Windows NT\CurrentVersion", q => q?.GetValue("CurrentBuildNumber") as string);
                Title = GetWindowsTitleCallback?.Invoke(build ?? string.Empty) ?? build ?? string.Empty;

                var targetRecords = ReadOfflineHive(Path.Combine(config, "SYSTEM"), "MountedDevices", ReadMountedDevices);
                MountedDevices = MountedDevice.Match(targetRecords, localRecords).ToList();
            }

            /// <summary>
            /// The Windows folder, e.g. C:\Windows.
            /// </summary>
            public string Fullpath { get; }

            public string Title { get; }

            /// <summary>
            /// The drive letters this system gives its volumes, for the volumes present here.
            /// </summary>
            public List<MountedDevice> MountedDevices { get; }
        }

        public class MountedDevice
        {
            public enum DeviceType
            {
                disk,
                cdrom
            }

            private const string DriveLetterPrefix = @"\DosDevices\";
            private const string VolumePrefix = @"\??\Volume";

            /// <summary>
            /// The drive letter, e.g. "C:".
            /// </summary>
            public string MountPoint { get; init; } = string.Empty;

            public DeviceType Type { get; init; }

            /// <summary>
            /// The volume on this machine, as \\?\Volume{…}\.
            /// </summary>
            public string VolumePath { get; init; } = string.Empty;

            /// <summary>
            /// Pairs each drive letter record of a target system with the volume of this machine
            /// whose record ("\??\Volume{…}" in this system's MountedDevices) holds the same bytes;
            /// a record whose volume isn't here is left out. A record that names a CD-ROM device
            /// path is a cdrom.
            /// </summary>
            internal static IEnumerable<MountedDevice> Match(IEnumerable<(string Name, byte[] Record)> targetRecords, IEnumerable<(string Name, byte[] Record)> localRecords)
            {
                var localVolumes = localRecords.Where(q => q.Name.StartsWith(VolumePrefix, StringComparison.OrdinalIgnoreCase)).ToList();

                foreach (var (name, record) in targetRecords)
                {
                    if (!name.StartsWith(DriveLetterPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    var local = localVolumes.FirstOrDefault(q => q.Record.AsSpan().SequenceEqual(record));
                    if (local.Name == null)
                    {
                        continue;
                    }

                    yield return new MountedDevice
                    {
                        MountPoint = name.Substring(DriveLetterPrefix.Length),
                        Type = Encoding.Unicode.GetString(record).Contains("#CdRom", StringComparison.OrdinalIgnoreCase) ? DeviceType.cdrom : DeviceType.disk,
                        VolumePath = @"\\?\" + local.Name.Substring(@"\??\".Length) + @"\",
                    };
                }
            }
        }
    }
}
