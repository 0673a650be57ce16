using System.Globalization;
using System.Reflection;
using System.Resources;

namespace MelsaRa.Shared.Lib.Base.Localization
{
    /// <summary>
    /// A ResourceManager whose strings come back with the replacements that
    /// AppResourceManager.SetReplacements handed in.
    /// </summary>
    public class CustomResourceManager : ResourceManager
    {
        public CustomResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        {
        }

        public override string? GetString(string name, CultureInfo? culture)
        {
            return AppResourceManager.Replace(base.GetString(name, culture));
        }
    }
}
