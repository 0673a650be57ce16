/*
 * Starts the WPF configuration application. The private constructor reads the command-line mode,
 * hooks unhandled exceptions and launches an external helper process if none is running. When a
 * particular program directory on drive X: exists, it also enforces a single instance and checks
 * the license. A named mutex decides which process is first: the first one listens on a named
 * pipe, and each later one connects, writes a message and shuts down, which makes the first
 * instance open a new MainWindow on its dispatcher. The culture is fixed to de-DE or en-US before
 * any window exists, and Application_Startup then shows the wallpaper host, a modal wait dialog
 * and the main window.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Serialization;
using MelsaRa.Shared.Lib.Base.Localization;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.ShellConfig.Lib;
using MelsaRa.ShellConfig.WinApp.UI.Dialogs;

namespace MelsaRa.ShellConfig.WinApp
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shared scanner objects created once per process; controls bind views to their
        /// collections and call Scan on them after changes, so replacing one of these fields would
        /// leave already bound views pointing at the old instance.
        /// </summary>
        public static Partition partition = new Partition();
        public static BitLocker bitLocker = new BitLocker();

        public static DriverLoader driverLoader = new DriverLoader();

        public static License license = new License();

        public static Network network = new Network();

        public static Pagefile pagefile = new Pagefile();

        public static Screen screen = new Screen();

        public static TargetSystem targetSystem = new TargetSystem();

        /// <summary>
        /// Set by the constructor when the first command-line argument contains "auto" in any case,
        /// e.g. "/AUTO" or "-autostart".
        /// </summary>
        public static bool AutomaticMode = false;

        /// <summary>
        /// The most recently created main window; both the startup path and the pipe callback
        /// assign it.
        /// </summary>
        public MainWindow wnd;


        #region Single Instance with Named Pipe

        /// <summary>
        ///     Mutex for ensuring single instance of application.
        /// </summary>
        private const string MutexName = "MUTEX_SINGLEINSTANCEANDNAMEDPIPE";

        /// <summary>
        /// Filled by the Mutex constructor's out parameter: true only when this process created the
        /// named mutex, so no other instance held it.
        /// </summary>
        private bool _firstApplicationInstance;

        /// <summary>
        ///     Mutex instance for this application.
        /// </summary>
        private Mutex _mutexApplication;

        /// <summary>
        ///     Name for named pipe.
        /// </summary>
        private const string PipeName = "PIPE_SINGLEINSTANCEANDNAMEDPIPE";

        /// <summary>
        ///     Object instance for named pipe.
        /// </summary>
        private NamedPipeServerStream _namedPipeServerStream;

        /// <summary>
        /// Creates the mutex lazily and keeps it in a field so the handle stays alive with the App;
        /// later calls return the cached result without checking again. Requesting initial
        /// ownership keeps the mutex owned by the first process.
        /// </summary>
        private bool IsApplicationFirstInstance()
        {
            if (_mutexApplication == null)
            {
                _mutexApplication = new Mutex(true, MutexName, out _firstApplicationInstance);
            }

            return _firstApplicationInstance;
        }

        /// <summary>
        /// Opens an inbound, asynchronous byte pipe that allows one server instance and starts
        /// waiting for a client without blocking; the callback disposes this stream and calls this
        /// method again, so one listening stream exists at a time.
        /// </summary>
        private void NamedPipeServerCreateServer()
        {
            _namedPipeServerStream = new NamedPipeServerStream(
                PipeName,
                PipeDirection.In,
                1,
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous,
                0,
                0);

            _namedPipeServerStream.BeginWaitForConnection(
                NamedPipeServerConnectionCallback,
                _namedPipeServerStream);
        }

        private readonly object _namedPipeServerThreadLock = new object();

        /// <summary>
        /// </summary>
        /// <param name="iAsyncResult"></param>
        private void NamedPipeServerConnectionCallback(IAsyncResult iAsyncResult)
        {
            try
            {
                // Completes the asynchronous wait; if the stream was already disposed, e.g. by the
                // finalizer, this throws ObjectDisposedException, which the handler below treats
                // as the end of listening.
                _namedPipeServerStream?.EndWaitForConnection(iAsyncResult);

                lock (_namedPipeServerThreadLock)
                {
                    // The callback runs off the UI thread, so the window is built synchronously on
                    // the dispatcher; the data the client wrote is never read, and the connection
                    // itself is the trigger.
                    Dispatcher.Invoke(
                        () =>
                    {
                        // Passes false, whereas Application_Startup passes true, so a window
                        // opened at another instance's request uses the other constructor
                        // argument.
                        wnd = new MainWindow(false);
                        wnd.Show();
                        wnd.Activate();
                    });
                }
            }
            catch (ObjectDisposedException)
            {
                // Returning here skips the re-creation at the end and stops the listen loop; the
                // finally block still disposes the stream.
                return;
            }
            catch (Exception exception)
            {
                // Other failures are shown but do not stop the loop: after finally disposes the
                // stream, a new server is created.
                MessageBox.Show(exception.Message);
            }
            finally
            {
                // Each stream serves one connection and is disposed in every outcome before a new
                // one is opened, because with a maximum of 1 server instance a second live server
                // with the same name could not be created.
                _namedPipeServerStream?.Dispose();
            }

            NamedPipeServerCreateServer();
        }


        /// <summary>
        /// Runs in a second instance: connects to the first instance's pipe, waiting up to 3000 ms,
        /// and writes an XML-serialized string whose arrival makes the first instance open a
        /// window. Any failure, such as a timeout when no server listens, is swallowed, so the
        /// caller still shuts down.
        /// </summary>
        private void NamedPipeClientSendOptions()
        {
            try
            {
                using var namedPipeClientStream = new NamedPipeClientStream(".", PipeName, PipeDirection.Out);
                namedPipeClientStream.Connect(3000);
                var xmlSerializer = new XmlSerializer(typeof(string));

                xmlSerializer.Serialize(namedPipeClientStream, "Test");
            }
            catch (Exception exception)
            {
            }
        }

        #endregion
        #region PullToFront
        /// <summary>
        /// Insert-after handles for SetWindowPos: 0 places the window at the top of the z-order, 1
        /// at the bottom.
        /// </summary>
        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        /// <summary>
        /// Keeps the current size and position, so SetWindowPos changes only the z-order and its
        /// zero x, y, cx and cy arguments are ignored.
        /// </summary>
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;

        /// <summary>
        /// FindWindow imported with the class-name parameter typed as IntPtr, so IntPtr.Zero can be
        /// passed and only the caption is matched.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        #endregion
        private App()
        {
            var cmdArgs = Environment.GetCommandLineArgs();
            // Only the first argument after the executable is checked; Length > 1 is required
            // because index 0 holds the program path.
            if (cmdArgs.Length > 1 && cmdArgs[1].Contains("auto", StringComparison.InvariantCultureIgnoreCase))
            {
                AutomaticMode = true;
            }
            AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
            // The presence of this directory on drive X: gates both the single-instance handling
            // and the license check; without it the app runs with neither.
            var prodDir = Directory.Exists(@"x:\Program Files\VALMEVIO");

            StartSyspectrIfNecessary();

            // Set before any dialog can open, so closing the license message box or the wait
            // dialog does not end the application; only explicit Shutdown calls do.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            if (prodDir)
            {
                if (IsApplicationFirstInstance())
                {
                    NamedPipeServerCreateServer();
                }
                else
                {
                    NamedPipeClientSendOptions();
                    // Shutdown does not leave the constructor by itself; this instance only exits.
                    Shutdown();
                    return;
                }
            }
            // Any installed UI language other than German falls back to en-US; for example, fr
            // gives en-US. Both the current thread and the defaults for new threads are set, and
            // FrameworkElement's Language metadata is overridden so WPF formats values in the same
            // culture. OverrideMetadata may run only once per type, and that holds here because
            // the App constructor runs once per process.
            if (CultureInfo.InstalledUICulture.TwoLetterISOLanguageName.ToUpper() != "DE")
            {
                CultureInfo ci = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
                CultureInfo.DefaultThreadCurrentCulture = ci;
                CultureInfo.DefaultThreadCurrentUICulture = ci;
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(ci.Name)));
            }
            else
            {
                CultureInfo ci = new CultureInfo("de-DE");
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
                CultureInfo.DefaultThreadCurrentCulture = ci;
                CultureInfo.DefaultThreadCurrentUICulture = ci;
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(ci.Name)));
            }

            if (prodDir)
            { 
                // A separate License instance is scanned here, not the static field; if it is not
                // licensed, an error is shown and shutdown is requested.
                License _license = new License();
                _license.Scan();

                if(!_license.IsLicensed)
                {
                    MessageBoxEx.Show(ShellConfig.WinApp.Properties.Resources.ErrorInvalidLicence, ShellConfig.WinApp.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown();
                }
            }
        }


        /// <summary>
        /// Disposes the pipe server; the pending callback then gets ObjectDisposedException and
        /// does not listen again.
        /// </summary>
        ~App()
        {
            _namedPipeServerStream?.Dispose();
        }

        /// <summary>
        /// Shows the message and then the stack trace in two boxes; exception objects that are not
        /// System.Exception are ignored.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (!(e.ExceptionObject is Exception ex)) { return; }
            MessageBox.Show(ex.Message);
            MessageBox.Show(ex.StackTrace);
        }
        /// <summary>
        /// The window must already be shown so that WindowInteropHelper returns a real handle,
        /// which is why Application_Startup calls this after Show.
        /// </summary>
        public static void SendWpfWindowBack(Window window)
        {
            SetWindowPos(new WindowInteropHelper(window).Handle, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);

        }
        public static void SendWindowFront(IntPtr window)
        {
            SetWindowPos(window, HWND_TOP, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);

        }
        private MelsaRa.Shared.Lib.Base.Localization.AppResourceManager AppResourceManager = new MelsaRa.Shared.Lib.Base.Localization.AppResourceManager();

        /// <summary>
        /// Registers placeholder tokens with their replacement texts and calls Finish before
        /// handing the set to the resource manager; it runs after Globals.Init, so the Globals
        /// values read here have been initialized.
        /// </summary>
        private void InitLanguage()
        {
            var replacements = new AppResourceManager.ReplacementTexts();
            replacements.AddReplacement("#APPNAME#", @"Fabrikam ShellConfig");
            replacements.AddReplacement("#COMPANY#", @"Fabrikam");
            replacements.AddReplacement("#BLUECON#", MelsaRa.ShellConfig.WinApp.Configuration.Globals.BlueConName);
            replacements.AddReplacement("#HOMEURI#", @"https://www.vendor.example/");
            replacements.AddReplacement("#PRODUCTNAME#", MelsaRa.ShellConfig.WinApp.Configuration.Globals.ProductName);
            replacements.Finish();
            AppResourceManager.SetReplacements(replacements);
        }

        public static WallpaperHost WallpaperHost = new();

        /// <summary>
        /// Globals.Init runs before the product name check, and with an empty product name the app
        /// shuts down before any window opens. ShowDialog blocks until the wait dialog closes, so
        /// the main window is created only afterwards.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MelsaRa.ShellConfig.WinApp.Configuration.Globals.Init(); 

            if(string.IsNullOrEmpty(MelsaRa.Shared.Lib.Base.Config.Product.ProductName))
            {
                MessageBoxEx.Show(ShellConfig.WinApp.Properties.Resources.NoValidProductFound, ShellConfig.WinApp.Properties.Resources.NoValidProductFound_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            InitLanguage();

            //Show wallpaperHost -> It's behind MainWindow, not visible
            WallpaperHost.Show();
            App.SendWpfWindowBack(WallpaperHost);
            MelsaRa.ShellConfig.WinApp.UI.Dialogs.PleaseWaitDialog pleaseWaitDialog = new MelsaRa.ShellConfig.WinApp.UI.Dialogs.PleaseWaitDialog();
            pleaseWaitDialog.ShowDialog();
            wnd = new MainWindow(true);
            wnd.Show();
        }

        /// <summary>
        /// Looks for a process with a fixed name on the local machine and starts a fixed executable
        /// on drive X: through the shell only when none is found. If the query throws, the process
        /// counts as not running and a start is attempted; start failures are ignored, so startup
        /// continues.
        /// </summary>
        private void StartSyspectrIfNecessary()
        {
            
            bool sysConRunning = false;
            try
            {
                Process[] runningSysCon = Process.GetProcessesByName("QuasaFen", ".");
                if (runningSysCon != null && runningSysCon.Length != 0)
                {
                    sysConRunning = true;
                }
            }
            catch { }

            
            try
            {
                if (!sysConRunning)
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = @"x:\program files\meldarex\quasafen.exe",
                        // this is same as just double clicking the exe file:
                        UseShellExecute = true,
                    });
                }
            }
            catch { }

        }



    }
}
