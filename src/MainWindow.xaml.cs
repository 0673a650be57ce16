/*
 * Drives the startup window: on load, a background thread scans and automates each configuration
 * component through ScanAndEvaluate. Each component's finish callback posts a status update to the
 * target OS, network or screen control on the UI thread. The loop runs up to three passes while
 * changes are reported, then reassigns mount points for a single found Windows image and rescans
 * partitions. A marker file on any drive turns on automatic mode, which presses the continue
 * button itself. The desktop process exiting triggers a restart through WMI.
 */
using MelsaRa.ShellConfig.Lib;
using static MelsaRa.ShellConfig.Lib.TargetSystem;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using MelsaRa.ShellConfig.WinApp.Properties;
using System.Management;
using static MelsaRa.ShellConfig.Lib.Base;

namespace MelsaRa.ShellConfig.WinApp;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary> 
public partial class MainWindow : Window
{
	/// <summary>
	/// Returns whether the machine reports an Internet connection, writing the flags to the out
	/// parameter and the connection name into the buffer passed in.
	/// </summary>
	[DllImport("WinInet.dll", EntryPoint = "InternetGetConnectedStateEx", CharSet = CharSet.Auto)]
	public static extern bool InternetGetConnectedStateEx([MarshalAs(UnmanagedType.U4)] out int lpdwFlags, StringBuilder? lpszConnectionName, [MarshalAs(UnmanagedType.U4)] int dwNameLen, [MarshalAs(UnmanagedType.U4)] int dwReserved);

	private Thread? evaluateThread;
	private double CurrentActualWidth = 0;

	public static Process? DesktopProcess;

	public static MainWindow? Instance { get; private set; }

	/// <summary>
	/// Fills a 1024-character buffer with the connection name and returns the native result
	/// unchanged. EvaluateNetwork discards both outputs.
	/// </summary>
	public static bool IsConnectedToInternet(out int connectionType, out string? connectionName)
	{
		StringBuilder connNameBuffer = new StringBuilder(1024);
		bool connected = InternetGetConnectedStateEx(out connectionType, connNameBuffer, connNameBuffer.Capacity, 0);
		connectionName = connNameBuffer.ToString();

		return connected;
	}

	/// <summary>
	/// Used as the OnFinished callback for the target system scan, and posts to the UI thread. Only
	/// when exactly one Windows image is listed does it become the target root. Zero images gives
	/// an error status; two or more give only a warning and leave the root unset.
	/// </summary>
	public void EvaluateTarget()
	{
		Dispatcher.BeginInvoke(() =>
		{
			if (App.targetSystem.WindowsList.Count == 0)
			{
				TargetOSStatusControl.Text = Properties.Resources.NoWindowsFound;
				TargetOSStatusControl.Status = UI.Support.StatusEnum.Error;
			}
			else
			{
				if (App.targetSystem.WindowsList.Count > 1)
				{
					// more then one windows image on disk
					TargetOSStatusControl.Text = Properties.Resources.MoreThanOneWindowsFound;
					TargetOSStatusControl.Status = UI.Support.StatusEnum.Warning;
				}
				else
				{
					TargetOSStatusControl.Text = Properties.Resources.WindowsFound + " " + App.targetSystem.WindowsList.First().Title + " (" + App.targetSystem.WindowsList.First().Fullpath + ")";
					TargetOSStatusControl.Status = UI.Support.StatusEnum.OK;

					App.targetSystem.SetTargetRoot(App.targetSystem.WindowsList.First().Fullpath);
				}
			}
		});
	}

	/// <summary>
	/// Chooses among four states: no devices, Internet reachable, devices with an IP address but no
	/// Internet, and devices with no address.
	/// </summary>
	public void EvaluateNetwork()
	{
		Dispatcher.BeginInvoke(() =>
		{
			if (App.network.NetworkDevices.Count == 0)
			{
				NetworkStatusControl.Text = Properties.Resources.NoNetworkDevices;
				NetworkStatusControl.Status = UI.Support.StatusEnum.Warning;
			}
			else
			{
				if (IsConnectedToInternet(out _, out _))
				{
					NetworkStatusControl.Text = Properties.Resources.NetworkAndInternetOK;
					NetworkStatusControl.Status = UI.Support.StatusEnum.OK;
				}
				else
				{
					// A device whose Configuration is null counts as having no address, because
					// the comparison with true fails.
					if (App.network.NetworkDevices.Any(q => q.Configuration?.IPAddress.Any() == true))
					{
						NetworkStatusControl.Text = Properties.Resources.NetworkAndNoInternet;
						NetworkStatusControl.Status = UI.Support.StatusEnum.Warning;
					}
					else
					{
						NetworkStatusControl.Text = Properties.Resources.NoNetwork;
						NetworkStatusControl.Status = UI.Support.StatusEnum.Warning;
					}
				}
			}
		});
	}

	private void EvaluateScreen()
	{
		Dispatcher.BeginInvoke(() =>
		{

			// Reports OK only when the screen component marks its settings as optimal; otherwise
			// it signals that a better configuration is available.
			if (App.screen.OptimalSettings)
			{
				ScreenStatusControl.Text = Properties.Resources.OptimalScreenConfig;
				ScreenStatusControl.Status = UI.Support.StatusEnum.OK;
			}
			else
			{
				ScreenStatusControl.Text = Properties.Resources.OptimalScreenConfigAvailable;
				ScreenStatusControl.Status = UI.Support.StatusEnum.Warning;
			}
		});
	}
 
	/// <summary>
	/// Runs Scan then Automate for one component synchronously on the UI thread, setting the finish
	/// callback first so it is in place when the component calls it. Returns Automate's result as
	/// the change flag. An exception shows a message box titled with the component's type and
	/// yields false.
	/// </summary>
	private bool ScanAndEvaluate(Base configBase, OnFinished? onFinished)
	{
		bool configChanged = false;

		Dispatcher.Invoke(new Action(() =>
		{
			try
			{
				configBase._onFinished = onFinished;

				configBase.Scan();
				configChanged = configBase.Automate();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, configBase.GetType().ToString());
			}
		}));

		return configChanged;
	}

	/// <summary>
	/// Set by the constructor. When false, the continue button only closes this window instead of
	/// launching programs.
	/// </summary>
	private bool firstCall = true;

	public MainWindow(bool _firstCall)
	{
		firstCall = _firstCall;
		InitializeComponent();

		Instance = this;
	}

	private void TargetOS_Click(object sender, RoutedEventArgs e)
	{
		TargetOSDialog targetOSDialog = new TargetOSDialog();
		targetOSDialog.ShowDialog();
	}

	private void Network_Click(object sender, RoutedEventArgs e)
	{
		NetworkDialog networkDialog = new NetworkDialog();
		networkDialog.ShowDialog();
	}

	private void Screen_Click(object sender, RoutedEventArgs e)
	{
		ScreenDialog screenDialog = new ScreenDialog();
		screenDialog.ShowDialog();
	}

	/// <summary>
	/// Widens all three status titles to the largest width reported so far so they line up. Smaller
	/// widths are ignored, so the widths never shrink.
	/// </summary>
	public void SetActualWidthOfTitle(double actualWidth)
	{
		if (actualWidth > CurrentActualWidth)
		{
			CurrentActualWidth = actualWidth;

			TargetOSStatusControl.SetTitleWidth(actualWidth);
			NetworkStatusControl.SetTitleWidth(actualWidth);
			ScreenStatusControl.SetTitleWidth(actualWidth);
		}
	}

	/// <summary>
	/// On a first call, starts the desktop program if present and watches for its exit, then starts
	/// the shell and closes this window. If the shell is missing, the whole application shuts down,
	/// even when the desktop was started.
	/// </summary>
	private void Button_Click(object sender, RoutedEventArgs e)
	{
		string oODesktop = @"x:\Program Files\OOBC\OODesktop.exe";
		string oOBlueConShell = @"x:\Program Files\OOBC\OOBlueConShell.exe";

		if (!firstCall)
		{
			Close();
			return;
		}

		if (File.Exists(oODesktop))
		{
			DesktopProcess = new Process();
			DesktopProcess.StartInfo.FileName = oODesktop;
			DesktopProcess.Exited += DesktopProcess_Exited;
			DesktopProcess.EnableRaisingEvents = true;

			DesktopProcess.Start();
		}
		
		if (File.Exists(oOBlueConShell))
		{
			Process.Start(oOBlueConShell);
			Close();
		}
		else
		{
			Application.Current.Shutdown();
		}
	}

	private static void Restart()
	{
		// Calls Win32Shutdown with privileges enabled on every Win32_OperatingSystem instance.
		ManagementClass osManagementClass = new ManagementClass("Win32_OperatingSystem");
		osManagementClass.Get();
		osManagementClass.Scope.Options.EnablePrivileges = true;
		ManagementBaseObject inParams = osManagementClass.GetMethodParameters("Win32Shutdown");
		inParams["Flags"] = "6";    // reboot
		inParams["Reserved"] = "0";
		foreach (ManagementObject manObj in osManagementClass.GetInstances())
		{
			manObj.InvokeMethod("Win32Shutdown", inParams, null);
		}
	}

	/// <summary>
	/// Raised because Button_Click sets EnableRaisingEvents, so ending the desktop program restarts
	/// the machine.
	/// </summary>
	private static void DesktopProcess_Exited(object? sender, EventArgs e)
	{
		Restart();
	}

	private void Restart_Click(object sender, RoutedEventArgs e)
	{
		Restart();
	}

    /// <summary>
    /// Installed as WindowsSystem's title callback in Window_Loaded. Maps a build string to a
    /// product name: "22631" gives "Windows 11", and any unlisted build gives the localized unknown
    /// text.
    /// </summary>
    private string GetWindowsTitle(string build)
	{
		switch (build)
		{
			case "10240":
			case "14393":
				{
					return "Windows 10/Server 2016";
				}

			case "17763":
				{
					return "Windows 10/Server 2019";
				}

			case "19044":
			case "19045":
				{
					return "Windows 10";
				}

			case "20348":
				{
					return "Windows Server 2022";
				}

			case "22000":
			case "26100":
			case "22621":
			case "22631":
				{
					return "Windows 11";
				}

			default:
				return Properties.Resources.UnknownOS;
		}
	}

	private void FixupDriveLetters()
	{
		if (App.targetSystem.WindowsList.Count != 1)
		{
			/// unless exactly one image was found we can't fixup the volume root
			return;
		}

		// For each non-CD-ROM device with a mount point other than X:, removes the existing mount
		// point and binds it again to the volume path listed for that image.
		foreach (MountedDevice mountedDevice in App.targetSystem.WindowsList[0].MountedDevices)
		{
			if (mountedDevice.Type != MountedDevice.DeviceType.cdrom && mountedDevice.MountPoint != null && mountedDevice.MountPoint != "" && mountedDevice.MountPoint != "X:")
			{
				NativeMethods.DeleteVolumeMountPointA(mountedDevice.MountPoint + @"\");
				NativeMethods.SetVolumeMountPointW(mountedDevice.MountPoint + @"\", mountedDevice.VolumePath);
			}
		}
	}

	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		WindowsSystem.GetWindowsTitleCallback = GetWindowsTitle;

		// The scan runs on its own thread, but each ScanAndEvaluate call still marshals onto the
		// UI thread.
		evaluateThread = new Thread((ThreadStart)delegate
		{
			try
			{
				bool changes = false;
				// The changes flag is never reset inside the loop. After any pass reports a
				// change, all three passes run; with no change in the first pass, the loop stops
				// after one.
				int cycles = 3;

				do
				{
					// The non-short-circuit | makes every component run even after an earlier one
					// reported a change.
					changes = ScanAndEvaluate(App.driverLoader, null) | changes;
					changes = ScanAndEvaluate(App.bitLocker, null) | changes;
					changes = ScanAndEvaluate(App.partition, null) | changes;
					changes = ScanAndEvaluate(App.targetSystem, new OnFinished(EvaluateTarget)) | changes;
					changes = ScanAndEvaluate(App.network, new OnFinished(EvaluateNetwork)) | changes;
					changes = ScanAndEvaluate(App.screen, new OnFinished(EvaluateScreen)) | changes;
					cycles--;

				} while (changes && cycles > 0);

				FixupDriveLetters();
				// Partitions are rescanned after the mount points change.
				ScanAndEvaluate(App.partition, null);

				// Automatic mode is set if any drive root holds the marker file; the search stops
				// at the first match.
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					if (File.Exists(System.IO.Path.Combine(drive.Name, "OOBTD_AUTOMATIC")))
					{
						App.AutomaticMode = true;
						break;
					}
				}

				if (App.AutomaticMode)
				{
					// Runs the continue button logic on the UI thread as if it had been clicked.
					Dispatcher.Invoke(() => { Button_Click(null, null!); });
				}
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
		});

		evaluateThread.Start();
	}
}
