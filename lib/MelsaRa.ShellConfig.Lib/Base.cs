namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// One part of the machine's configuration: Scan reads it, Automate changes what can be
    /// changed without asking.
    /// </summary>
    public abstract class Base
    {
        public delegate void OnFinished();

        /// <summary>
        /// Called at the end of every Scan.
        /// </summary>
        public OnFinished? _onFinished;

        public abstract void Scan();

        /// <summary>
        /// Returns whether the machine's configuration was changed; a part that automates nothing
        /// returns false.
        /// </summary>
        public virtual bool Automate()
        {
            return false;
        }
    }
}
