/*
 * Shows a centered wait message while wpeinit.exe runs and closes itself when that process exits.
 * Once the window has loaded, a worker thread starts the process. The process's Exited event is
 * marshalled back to the UI thread to close the window.
 */
using System.Diagnostics;
using System.Windows;
using MelsaRa.ShellConfig.WinApp.Configuration;
using MelsaRa.ShellConfig.WinApp.Properties;

namespace MelsaRa.ShellConfig.WinApp.UI.Dialogs;

/// <summary>
/// Interaction logic for PleaseWaitDialog.xaml
/// </summary>
public partial class PleaseWaitDialog : Window
{
    Thread? wpeinitThread;
    private Process? wpeinitProcess;

    public PleaseWaitDialog()
    {
        InitializeComponent();
        if (!string.IsNullOrEmpty(Globals.ProductName))
        {
            // Title and text both come from one resource string, with its "#BLUECON#" placeholder
            // replaced by the product name. With no product name, the XAML texts stay as they are.
            Title = PleaseWaitText.Text = Properties.Resources.BlueConIsStarting.Replace("#BLUECON#", Globals.ProductName);
        }
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        wpeinitThread = new Thread(() =>
        {
            wpeinitProcess = new Process();
            wpeinitProcess.StartInfo.FileName = "wpeinit.exe";
            // Without EnableRaisingEvents, Exited never fires and the dialog would never close.
            wpeinitProcess.EnableRaisingEvents = true;
            wpeinitProcess.Exited += WpeinitProcess_Exited;
            wpeinitProcess.Start();
        });
        wpeinitThread.Start();
    }

    private void WpeinitProcess_Exited(object? sender, EventArgs e)
    {
        Dispatcher.Invoke(new Action(() =>
        {
            Close();
        }));
    }
}
