/*
 * Icon control whose only state is a bindable Status dependency property; because no metadata is
 * given, Status starts at the enum's zero value.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.ShellConfig.WinApp.UI.Support;

/// <summary>
/// Interaction logic for StatusIconControl.xaml
/// </summary>
public partial class StatusIconControl : UserControl
{
    public static readonly DependencyProperty StatusProperty
        = DependencyProperty.Register("Status", typeof(StatusEnum), typeof(StatusIconControl));

    public StatusEnum Status
    {
        get => (StatusEnum)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }

    public StatusIconControl()
    {
        InitializeComponent();
    }
}
