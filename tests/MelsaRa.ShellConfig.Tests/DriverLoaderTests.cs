/*
 * Checks that GetFriendlyName returns null, not a name or an exception, for no hardware ID.
 */
using MelsaRa.ShellConfig.Lib;

namespace MelsaRa.ShellConfig.Tests;

public class DriverLoaderTests
{
    [Fact]
    public void FriendlyNameOfNoHardwareIdIsNull()
    {
        Assert.Null(DriverLoader.GetFriendlyName(null));
    }
}
