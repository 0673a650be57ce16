/*
 * Tests Screen.OptimalSettings on hand-built mode lists, each mode given as width, height,
 * frequency, bits and whether it is in use.
 */
using MelsaRa.ShellConfig.Lib;
using static MelsaRa.ShellConfig.Lib.Screen;

namespace MelsaRa.ShellConfig.Tests;

public class ScreenTests
{
    private static bool OptimalSettings(params ScreenDefinition[] modes)
    {
        var screen = new Screen();
        screen.ScreenList.AddRange(modes);
        return screen.OptimalSettings;
    }

    [Fact]
    public void OptimalWhenTheActiveModeHasTheMostPixelsThenFrequencyThenBits()
    {
        Assert.True(OptimalSettings(new(1920, 1080, 60, 32, true), new(1920, 1080, 60, 16, false), new(1280, 1024, 75, 32, false)));
        // 1280×1024 is 1,310,720 pixels against 2,073,600 for 1920×1080, so the active mode's
        // higher frequency does not help.
        Assert.False(OptimalSettings(new(1280, 1024, 75, 32, true), new(1920, 1080, 60, 16, false)));
        // The pixel counts tie, but the other mode runs at 75, and frequency outranks the active
        // mode's extra bits.
        Assert.False(OptimalSettings(new(1920, 1080, 60, 32, true), new(1920, 1080, 75, 16, false)));
        // Pixels and frequency tie, so the other mode's 32 bits decide.
        Assert.False(OptimalSettings(new(1920, 1080, 60, 16, true), new(1920, 1080, 60, 32, false)));
    }

    [Fact]
    public void NotOptimalWithoutAModeInUse()
    {
        Assert.False(OptimalSettings(new ScreenDefinition(1920, 1080, 60, 32, false)));
        Assert.False(OptimalSettings());
    }
}
