/*
 * One status row with a title, a text, a status value and a change button. Title, Text and Status
 * are dependency properties so XAML can bind them. Clicking the button raises the bubbling
 * AddClick routed event, which a parent element can handle. After loading, the row reports its
 * title width to the main window; the main window can then apply a common width through
 * SetTitleWidth.
 */
using System.Windows;
using System.Windows.Controls;
using MelsaRa.ShellConfig.WinApp.UI;
using MelsaRa.ShellConfig;

namespace MelsaRa.ShellConfig.WinApp.UI.Support;

/// <summary>
/// Interaction logic for StatusControl.xaml
/// </summary>
public partial class StatusControl : UserControl
{
    public static readonly DependencyProperty TitleProperty
        = DependencyProperty.Register("Title", typeof(string), typeof(StatusControl));

    public static readonly DependencyProperty TextProperty
        = DependencyProperty.Register("Text", typeof(string), typeof(StatusControl));

    public static readonly DependencyProperty StatusProperty
        = DependencyProperty.Register("Status", typeof(StatusEnum), typeof(StatusControl));

    /// <summary>
    /// Bubble routing lets any ancestor element handle AddClick, not only handlers added directly
    /// to this control.
    /// </summary>
    public static readonly RoutedEvent AddClickEvent = EventManager.RegisterRoutedEvent(
        "AddClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StatusControl)
    );
    
    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public StatusEnum Status
    {
        get => (StatusEnum)GetValue(StatusProperty);
        set => SetValue(StatusProperty, value);
    }

    /// <summary>
    /// Subscriptions go through AddHandler and RemoveHandler, so handlers live in the routed-event
    /// system rather than in a delegate field.
    /// </summary>
    public event RoutedEventHandler AddClick
    {
        add => AddHandler(AddClickEvent, value);
        remove => RemoveHandler(AddClickEvent, value);
    }

    private void RaiseAddClickEvent()
    {
        var newEventArgs = new RoutedEventArgs(AddClickEvent);
        RaiseEvent(newEventArgs);
    }

    protected void OnAddClick()
    {
        RaiseAddClickEvent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        RaiseAddClickEvent();
    }

    public StatusControl()
    {
        InitializeComponent();
        // Text starts as an hourglass glyph until a caller sets the real status text.
        SetValue(TextProperty, "⌛");
    }

    private void Init()
    {
    }

    public void Update()
    {
        Init();
    }

    /// <summary>
    /// Only the change button is enabled or disabled; the title and text are unaffected.
    /// </summary>
    public void Enable(bool value)
    {
        ChangeButton.IsEnabled = value;
    }

    public void SetTitleWidth(double width)
    {
        TitleControl.Width = width;
    }

    /// <summary>
    /// Reports the title's measured width, which is only known after layout, so the main window
    /// can align the rows.
    /// </summary>
    protected void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // If no main window instance exists yet, the width is not reported.
        MainWindow.Instance?.SetActualWidthOfTitle(TitleControl.ActualWidth);
    }
}
