// Stand-in for the ManagedNativeWifi package, which is not served here: a small replacement over
// wlanapi.dll with only the members that MelsaRa.ShellConfig.Lib.Network calls, written from those
// calls.
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace ManagedNativeWifi
{
    /// <summary>
    /// A network's SSID; ToString gives its name.
    /// </summary>
    public class NetworkIdentifier
    {
        private readonly byte[] _rawBytes;

        public NetworkIdentifier(byte[] rawBytes)
        {
            _rawBytes = rawBytes;
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(_rawBytes);
        }
    }

    /// <summary>
    /// A Wi-Fi network in range of one wireless interface.
    /// </summary>
    public class AvailableNetworkPack
    {
        public AvailableNetworkPack(Guid interfaceId, NetworkIdentifier ssid)
        {
            InterfaceId = interfaceId;
            Ssid = ssid;
        }

        public Guid InterfaceId { get; }

        public NetworkIdentifier Ssid { get; }
    }

    /// <summary>
    /// The WLAN service. EnumerateAvailableNetworks throws a Win32Exception where the service
    /// can't be reached; the other calls return the service's error code, 0 on success.
    /// </summary>
    public static class NativeWifi
    {
        private const int InterfaceInfoSize = 532;
        private const int AvailableNetworkSize = 628;
        private const int SsidOffset = 512;
        private const int DOT11_BSS_TYPE_INFRASTRUCTURE = 1;

        public static IEnumerable<AvailableNetworkPack> EnumerateAvailableNetworks()
        {
            var networks = new List<AvailableNetworkPack>();
            using var client = new Client();

            Check(WlanEnumInterfaces(client.Handle, IntPtr.Zero, out var interfaceList));
            try
            {
                foreach (var interfaceInfo in Items(interfaceList, InterfaceInfoSize))
                {
                    var interfaceId = Marshal.PtrToStructure<Guid>(interfaceInfo);
                    Check(WlanGetAvailableNetworkList(client.Handle, ref interfaceId, 0, IntPtr.Zero, out var networkList));
                    try
                    {
                        foreach (var network in Items(networkList, AvailableNetworkSize))
                        {
                            var ssid = new byte[Math.Min(Marshal.ReadInt32(network, SsidOffset), 32)];
                            Marshal.Copy(network + SsidOffset + 4, ssid, 0, ssid.Length);
                            networks.Add(new AvailableNetworkPack(interfaceId, new NetworkIdentifier(ssid)));
                        }
                    }
                    finally
                    {
                        WlanFreeMemory(networkList);
                    }
                }
            }
            finally
            {
                WlanFreeMemory(interfaceList);
            }

            return networks;
        }

        /// <summary>
        /// Puts the profile (WLAN_profile XML) on the interface, replacing one of the same name.
        /// </summary>
        public static uint SetProfile(Guid interfaceId, string profileXml)
        {
            using var client = new Client();
            return WlanSetProfile(client.Handle, ref interfaceId, 0, profileXml, null, true, IntPtr.Zero, out _);
        }

        /// <summary>
        /// Connects the interface to an infrastructure network with the named profile.
        /// </summary>
        public static uint ConnectNetwork(Guid interfaceId, string profileName)
        {
            using var client = new Client();
            var parameters = new WLAN_CONNECTION_PARAMETERS { strProfile = profileName, dot11BssType = DOT11_BSS_TYPE_INFRASTRUCTURE };
            return WlanConnect(client.Handle, ref interfaceId, ref parameters, IntPtr.Zero);
        }

        /// <summary>
        /// The items of a WLAN list: a count and an index, then the items, each of the given size.
        /// </summary>
        private static IEnumerable<IntPtr> Items(IntPtr list, int itemSize)
        {
            var count = Marshal.ReadInt32(list);
            for (var i = 0; i < count; i++)
            {
                yield return list + 8 + i * itemSize;
            }
        }

        private static void Check(uint result)
        {
            if (result != 0)
            {
                throw new Win32Exception((int)result);
            }
        }

        private sealed class Client : IDisposable
        {
            public Client()
            {
                Check(WlanOpenHandle(2, IntPtr.Zero, out _, out var handle));
                Handle = handle;
            }

            public IntPtr Handle { get; }

            public void Dispose()
            {
                WlanCloseHandle(Handle, IntPtr.Zero);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WLAN_CONNECTION_PARAMETERS
        {
            public int wlanConnectionMode;
            public string strProfile;
            public IntPtr pDot11Ssid;
            public IntPtr pDesiredBssidList;
            public int dot11BssType;
            public uint dwFlags;
        }

        [DllImport("wlanapi.dll")]
        private static extern uint WlanOpenHandle(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);

        [DllImport("wlanapi.dll")]
        private static extern uint WlanCloseHandle(IntPtr hClientHandle, IntPtr pReserved);

        [DllImport("wlanapi.dll")]
        private static extern void WlanFreeMemory(IntPtr pMemory);

        [DllImport("wlanapi.dll")]
        private static extern uint WlanEnumInterfaces(IntPtr hClientHandle, IntPtr pReserved, out IntPtr ppInterfaceList);

        [DllImport("wlanapi.dll")]
        private static extern uint WlanGetAvailableNetworkList(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwFlags, IntPtr pReserved, out IntPtr ppAvailableNetworkList);

        [DllImport("wlanapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint WlanSetProfile(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwFlags, string strProfileXml, string? strAllUserProfileSecurity, [MarshalAs(UnmanagedType.Bool)] bool bOverwrite, IntPtr pReserved, out uint pdwReasonCode);

        [DllImport("wlanapi.dll")]
        private static extern uint WlanConnect(IntPtr hClientHandle, ref Guid pInterfaceGuid, ref WLAN_CONNECTION_PARAMETERS pConnectionParameters, IntPtr pReserved);
    }
}
