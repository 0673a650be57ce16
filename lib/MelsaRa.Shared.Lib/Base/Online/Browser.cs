using System.Diagnostics;

namespace MelsaRa.Shared.Lib.Base.Online
{
    public static class Browser
    {
        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void OpenURI(string uri)
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
