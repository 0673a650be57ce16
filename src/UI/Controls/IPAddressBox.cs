using System.Windows.Controls;

namespace MelsaRa.ShellConfig.WinApp.UI.Controls
{
    /// <summary>
    /// A field for one IP address; Address is the text typed.
    /// </summary>
    public class IPAddressBox : TextBox
    {
        public string Address
        {
            get => Text;
            set => Text = value;
        }
    }
}
