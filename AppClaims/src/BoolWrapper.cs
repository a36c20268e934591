/*
 * Message with no payload that carries a single read-only enabled flag.
 */
namespace App.Claims
{
    internal sealed class BoolWrapper : PayloadHolder
    {
        public BoolWrapper(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; }
    }
}
