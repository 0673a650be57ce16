using static MelsaRa.ShellConfig.Lib.NativeMethods;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The display modes of the primary display.
    /// </summary>
    public class Screen : Base
    {
        public List<ScreenDefinition> ScreenList { get; } = new List<ScreenDefinition>();

        /// <summary>
        /// True when the mode in use is the best the display offers: the most pixels, then the
        /// highest frequency, then the most bits per pixel.
        /// </summary>
        public bool OptimalSettings
        {
            get
            {
                var active = ScreenList.FirstOrDefault(q => q.ActiveSetting);
                return active != null && ScreenList.All(q => Rank(q).CompareTo(Rank(active)) <= 0);
            }
        }

        public override void Scan()
        {
            ScreenList.Clear();

            var current = DEVMODE.Create();
            EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref current);

            var mode = DEVMODE.Create();
            for (var modeNumber = 0; EnumDisplaySettings(null, modeNumber, ref mode); modeNumber++)
            {
                var definition = new ScreenDefinition((int)mode.dmPelsWidth, (int)mode.dmPelsHeight, (int)mode.dmDisplayFrequency, (int)mode.dmBitsPerPel,
                    mode.dmPelsWidth == current.dmPelsWidth && mode.dmPelsHeight == current.dmPelsHeight && mode.dmDisplayFrequency == current.dmDisplayFrequency && mode.dmBitsPerPel == current.dmBitsPerPel);
                if (!ScreenList.Contains(definition))
                {
                    ScreenList.Add(definition);
                }
            }

            _onFinished?.Invoke();
        }

        /// <summary>
        /// Asks Windows whether the mode can be set.
        /// </summary>
        public bool TestVideoMode(ScreenDefinition mode)
        {
            return ChangeVideoMode(mode, CDS_TEST);
        }

        /// <summary>
        /// Sets the mode and stores it.
        /// </summary>
        public bool SaveVideoMode(ScreenDefinition mode)
        {
            return ChangeVideoMode(mode, CDS_UPDATEREGISTRY);
        }

        private static bool ChangeVideoMode(ScreenDefinition mode, uint flags)
        {
            var devMode = DEVMODE.Create();
            devMode.dmPelsWidth = (uint)mode.Width;
            devMode.dmPelsHeight = (uint)mode.Height;
            devMode.dmDisplayFrequency = (uint)mode.DisplayFrequency;
            devMode.dmBitsPerPel = (uint)mode.BitsPerPixel;
            devMode.dmFields = DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFREQUENCY | DM_BITSPERPEL;
            return ChangeDisplaySettings(ref devMode, flags) == DISP_CHANGE_SUCCESSFUL;
        }

        private static (long Pixels, int DisplayFrequency, int BitsPerPixel) Rank(ScreenDefinition mode)
        {
            return ((long)mode.Width * mode.Height, mode.DisplayFrequency, mode.BitsPerPixel);
        }

        /// <summary>
        /// One display mode; ActiveSetting is true for the mode in use.
        /// </summary>
        public record ScreenDefinition(int Width, int Height, int DisplayFrequency, int BitsPerPixel, bool ActiveSetting);
    }
}
