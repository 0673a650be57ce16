/*
 * Status bar with a homepage link and a company logo taken from the resource whose key is
 * Globals.CompanyLogoPath.
 */
using MelsaRa.Shared.Lib.Base.Online;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using MelsaRa.ShellConfig.WinApp.Configuration;

namespace MelsaRa.ShellConfig.WinApp.UI.Support;

/// <summary>
/// Interaction logic for StatusBarControl.xaml
/// </summary>
public partial class StatusBarControl : UserControl
{
    public StatusBarControl()
    {
        InitializeComponent();

        HomeURIHyperlink.NavigateUri = new System.Uri("https://www.vendor-homepage.example/");

        // The logo is a DataTemplate looked up by that key and applied as the logo's content
        // template.
        var template = (DataTemplate)FindResource(Globals.CompanyLogoPath);
        if (template != null)
        {
            CompanyLogo.ContentTemplate = template;
        }
    }


    private void Hyperlink_RequestNavigate_Homepage(object sender, RequestNavigateEventArgs e)
    {
        // Browser.OpenURI opens the page, and marking the event handled stops the Hyperlink from
        // navigating by itself.
        Browser.OpenURI("https://www.vendor-homepage.example/");
        e.Handled = true;
    }
}
