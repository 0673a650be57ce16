/*
 * Checks that, once replacement texts are set, every public static string in Resources resolves to
 * something other than null.
 */
using System.Reflection;
using MelsaRa.Shared.Lib.Base.Localization;
using MelsaRa.ShellConfig.WinApp.Properties;

namespace MelsaRa.ShellConfig.Tests;

public class ResourcesTests
{
    [Fact]
    public void EveryStringComesThroughWithTheReplacementsSet()
    {
        // Finish is called before the set is handed to SetReplacements, and all of this happens
        // before any string is read.
        var replacements = new AppResourceManager.ReplacementTexts();
        replacements.AddReplacement("devices", "#DEVICES#");
        replacements.Finish();
        new AppResourceManager().SetReplacements(replacements);

        var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(q => q.PropertyType == typeof(string) && q.GetValue(null) == null)
            .Select(q => q.Name);
        Assert.Empty(missing);
        // About_Version comes back as its own name, Assign_ChooseDrive keeps its leading space,
        // and AllDriversFound carries "#DEVICES#" in place.
        Assert.Equal("About_Version", Resources.About_Version);
        Assert.Equal(" Choose the drive to assign:", Resources.Assign_ChooseDrive);
        Assert.Equal("Drivers found for all #DEVICES#.", Resources.AllDriversFound);
    }
}
