/*
 * Shows the bitmap at the fixed X: path as the window background, or closes the window at once
 * when that file does not exist.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaRa.ShellConfig.WinApp;

/// <summary>
/// Interaction logic for WallpaperHost.xaml
/// </summary>
public partial class WallpaperHost : Window
{
	public WallpaperHost()
	{
		InitializeComponent();
	}

	private void Window_Initialized(object sender, EventArgs e)
	{
		string wallPaper = @"x:\windows\wallpaper.bmp";

		if (File.Exists(wallPaper))
		{
			BackgroundBrush.ImageSource = new BitmapImage(new Uri(wallPaper));
		}
		else
		{
			Close();
		}
	}
}
