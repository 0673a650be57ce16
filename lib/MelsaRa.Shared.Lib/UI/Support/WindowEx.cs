using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Support
{
    public static class WindowEx
    {
        /// <summary>
        /// Centres the window over the window that is active when it opens, or on the screen
        /// where there is none.
        /// </summary>
        public static void CenterWindow(Window window)
        {
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(q => q.IsActive && q != window);
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
