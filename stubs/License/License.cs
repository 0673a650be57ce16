// Stand-in for the licence check: the key validation is not part of this code, so this
// replacement always refuses. Scan never sets IsLicensed; no key, setting or start passes it.
namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The licence of this installation; IsLicensed stays false.
    /// </summary>
    public class License : Base
    {
        public bool IsLicensed { get; private set; }

        public override void Scan()
        {
            _onFinished?.Invoke();
        }
    }
}
