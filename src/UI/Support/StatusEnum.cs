/*
 * Five status values, with None first so it is the default zero value.
 */
namespace MelsaRa.ShellConfig.WinApp.UI.Support {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public enum StatusEnum
    {
        None,
        OK,
        Warning,
        Error,
        Refresh
    }
}
