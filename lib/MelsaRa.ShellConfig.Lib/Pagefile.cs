namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The page file part; the application creates it and calls nothing on it yet.
    /// </summary>
    public class Pagefile
    {
    }
}
