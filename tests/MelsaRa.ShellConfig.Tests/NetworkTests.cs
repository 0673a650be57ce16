/*
 * Tests the WLAN profile XML that Network builds, and the result of connecting to a network no
 * interface sees.
 */
using System.Xml.Linq;
using MelsaRa.ShellConfig.Lib;

namespace MelsaRa.ShellConfig.Tests;

public class NetworkTests
{
    [Fact]
    public void Wpa2ProfileNamesTheNetworkAndCarriesTheKey()
    {
        XNamespace ns = "http://www.microsoft.com/networking/WLAN/profile/v1";

        // The name and key hold XML special characters, so parsing succeeds and the values come
        // back intact only if CreateProfile escapes them.
        var profile = XElement.Parse(Network.CreateProfile("Café & <Co>", "wpa2", "pass\"word&1"));

        Assert.Equal(ns + "WLANProfile", profile.Name);
        Assert.Equal("Café & <Co>", profile.Element(ns + "name")!.Value);
        Assert.Equal("Café & <Co>", profile.Element(ns + "SSIDConfig")!.Element(ns + "SSID")!.Element(ns + "name")!.Value);
        var security = profile.Element(ns + "MSM")!.Element(ns + "security")!;
        // The security type "wpa2" maps to WPA2PSK authentication with AES and a pass phrase key.
        Assert.Equal("WPA2PSK", security.Element(ns + "authEncryption")!.Element(ns + "authentication")!.Value);
        Assert.Equal("AES", security.Element(ns + "authEncryption")!.Element(ns + "encryption")!.Value);
        Assert.Equal("passPhrase", security.Element(ns + "sharedKey")!.Element(ns + "keyType")!.Value);
        Assert.Equal("pass\"word&1", security.Element(ns + "sharedKey")!.Element(ns + "keyMaterial")!.Value);
    }

    [Fact]
    public void ConnectingToANetworkNotInRangeReturnsNotFound()
    {
        // A network named "Elsewhere" is taken to be out of range, so the call must return 1168,
        // not throw.
        Assert.Equal(1168u, new Network().ConnectToWireless("Elsewhere", "wpa2", "password1"));
    }
}
