/*
 * Holds application-wide name constants and reads the product name from the 64-bit local-machine
 * registry on first access, then caches it. Init copies that name into the shared library's
 * product configuration, so calling Init triggers the registry read if it has not happened yet.
 */
namespace MelsaRa.ShellConfig.WinApp.Configuration {
    /// <summary>
    /// Global Values
    /// </summary>
    static class Globals
    {
        public const string BaseApplicationName = "ShellConfig";
        public const string ApplicationName = "ALRITRA ShellConfig";
        public const string CompanyShortName = "ALRITRA";
        public const string HomeURI = "https://www.melsara.com/";

        public static string BlueConName { get => "ALRITRA BlueCon"; }

        public static string ProductName {
            get
            {
                if (_ProductName == null)
                {
                    using Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                    using Microsoft.Win32.RegistryKey key = baseKey
                       .OpenSubKey(@"SOFTWARE\ALRITRA\ALRITRA BlueCon\SubProduct");

                    // A missing subkey or Name value falls back to BlueConName, while a non-string
                    // Name value makes the cast throw.
                    _ProductName = (string)(key?.GetValue("Name") ?? BlueConName);
                }

                return _ProductName;
            }
        }

        private static string _ProductName = null;

        public static void Init()
        {
            MelsaRa.Shared.Lib.Base.Config.Product.ProductName = ProductName;
        }

        public static string CompanyLogoPath = "MelsaRaLogoPath";

    }
}
