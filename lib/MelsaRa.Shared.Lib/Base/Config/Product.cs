namespace MelsaRa.Shared.Lib.Base.Config
{
    /// <summary>
    /// The product this program runs for; empty until the application sets it.
    /// </summary>
    public static class Product
    {
        public static string? ProductName { get; set; }
    }
}
