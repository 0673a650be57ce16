using System.Windows;

namespace MelsaRa.Shared.Lib.UI.Dialogs
{
    public static class MessageBoxEx
    {
        /// <summary>
        /// Shows a message box and returns the choice.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(text, caption, button, image);
        }
    }
}
