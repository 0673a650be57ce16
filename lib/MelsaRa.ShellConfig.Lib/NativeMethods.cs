/*
 * Declares the Windows functions for volume mount points, offline registry hives, display modes
 * and driver installation, with the constants passed to or compared with their results. DEVMODE is
 * the structure that the display functions fill and read.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The Windows functions this library and the application call.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Passed as the mode number to EnumDisplaySettings to read the mode in use instead of an
        /// indexed mode.
        /// </summary>
        internal const int ENUM_CURRENT_SETTINGS = -1;
        /// <summary>
        /// CDS_UPDATEREGISTRY sets the mode and stores it in the registry, while CDS_TEST only asks
        /// whether it could be set.
        /// </summary>
        internal const uint CDS_UPDATEREGISTRY = 0x01;
        internal const uint CDS_TEST = 0x02;
        internal const int DISP_CHANGE_SUCCESSFUL = 0;
        /// <summary>
        /// Bits for dmFields that tell ChangeDisplaySettings which DEVMODE members to use; members
        /// that are not flagged are ignored.
        /// </summary>
        internal const uint DM_BITSPERPEL = 0x00040000;
        internal const uint DM_PELSWIDTH = 0x00080000;
        internal const uint DM_PELSHEIGHT = 0x00100000;
        internal const uint DM_DISPLAYFREQUENCY = 0x00400000;
        /// <summary>
        /// Read-only access mask requested from RegLoadAppKey.
        /// </summary>
        internal const int KEY_READ = 0x20019;
        /// <summary>
        /// Installs the INF's driver even when it is not a better match than the current one.
        /// </summary>
        internal const uint INSTALLFLAG_FORCE = 0x01;

        /// <summary>
        /// CharSet.Ansi matches the A variant; the mount point ends with a backslash, e.g. "D:\".
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteVolumeMountPointA(string lpszVolumeMountPoint);

        /// <summary>
        /// The volume name has the form \\?\Volume{…}\, with the trailing backslash.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetVolumeMountPointW(string lpszVolumeMountPoint, string lpszVolumeName);

        /// <summary>
        /// Returns a Win32 error code directly, so there is no SetLastError; the handle owns the
        /// privately loaded hive.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int RegLoadAppKey(string lpFile, out SafeRegistryHandle phkResult, int samDesired, int dwOptions, int reserved);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EnumDisplaySettings(string? lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int ChangeDisplaySettings(ref DEVMODE lpDevMode, uint dwFlags);

        /// <summary>
        /// bRebootRequired reports whether a restart is needed to finish the install.
        /// </summary>
        [DllImport("newdev.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool UpdateDriverForPlugAndPlayDevices(IntPtr hwndParent, string HardwareId, string FullInfPath, uint InstallFlags, [MarshalAs(UnmanagedType.Bool)] out bool bRebootRequired);

        /// <summary>
        /// DEVMODEW as EnumDisplaySettings and ChangeDisplaySettings use it for a display.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DEVMODE
        {
            /// <summary>
            /// ByValTStr with SizeConst 32 embeds a fixed array of 32 characters inline, so the
            /// offsets of the following fields line up with DEVMODEW.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public ushort dmSpecVersion;
            public ushort dmDriverVersion;
            /// <summary>
            /// Windows reads this to know the structure's size; Create fills it in.
            /// </summary>
            public ushort dmSize;
            public ushort dmDriverExtra;
            public uint dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public uint dmDisplayOrientation;
            public uint dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public ushort dmLogPixels;
            public uint dmBitsPerPel;
            public uint dmPelsWidth;
            public uint dmPelsHeight;
            public uint dmDisplayFlags;
            public uint dmDisplayFrequency;
            public uint dmICMMethod;
            public uint dmICMIntent;
            public uint dmMediaType;
            public uint dmDitherType;
            public uint dmReserved1;
            public uint dmReserved2;
            public uint dmPanningWidth;
            public uint dmPanningHeight;

            public static DEVMODE Create()
            {
                // dmSize is the marshalled size from Marshal.SizeOf, not the managed size, and
                // both strings start as empty instead of null.
                return new DEVMODE { dmDeviceName = string.Empty, dmFormName = string.Empty, dmSize = (ushort)Marshal.SizeOf<DEVMODE>() };
            }
        }
    }
}
