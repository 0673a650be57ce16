/*
 * Lists the display modes from App.screen and preselects the active one. The selected mode is
 * shown as text, and Apply passes it to App.screen to test and then save.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;
using static MelsaRa.ShellConfig.Lib.Screen;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.ShellConfig.WinApp.UI.Dialogs;

/// <summary>
/// Interaction logic for ScreenDialog.xaml
/// </summary>
public partial class ScreenDialog : Window
{
    public ObservableCollection<ScreenDefinition> AvailableResolutions { get; set; } = new ObservableCollection<ScreenDefinition>();

    public ScreenDialog()
    {
        InitializeComponent();
        WindowEx.CenterWindow(this);

        AvailableResolutions = new ObservableCollection<ScreenDefinition>(App.screen.ScreenList);
        AvailableResolutionList.ItemsSource = AvailableResolutions;
        // The first mode flagged ActiveSetting is preselected; if none is flagged, nothing is
        // selected until the user picks a mode.
        var active = AvailableResolutions.Where(q => q.ActiveSetting).FirstOrDefault();
        if (active != null)
        {
            AvailableResolutionList.SelectedIndex = AvailableResolutions.IndexOf(active);
        }
    }
    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void AvailableResolutionList_Selected(object sender, SelectionChangedEventArgs e)
    {
        if (AvailableResolutionList.SelectedItem is not ScreenDefinition screen)
        {
            return;
        }

        // For example, 1920, 1080, 60 and 32 give "1920x1080@60Hz 32-Bit"; a frequency of 0 leaves
        // out the "@…Hz" part.
        SelectedResolution.Text = $"{screen.Width}x{screen.Height}";
        if (screen.DisplayFrequency != 0)
        {
            SelectedResolution.Text += $"@{screen.DisplayFrequency}Hz";
        }
        SelectedResolution.Text += $" {screen.BitsPerPixel}-Bit";
    }

    private void Apply_Click(object sender, RoutedEventArgs e)
    {
        if (AvailableResolutionList.SelectedItem is not ScreenDefinition screen)
        {
            return;
        }

        // The mode goes to TestVideoMode and then to SaveVideoMode, in that order; this code does
        // not check the result of the test.
        App.screen.TestVideoMode(screen);
        App.screen.SaveVideoMode(screen);
    }
}
