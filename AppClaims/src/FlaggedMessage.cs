/*
 * Message types that forward an invoker to MessageBase; FlaggedMessage adds an on/off flag fixed
 * at construction.
 */
namespace App.Claims
{
    internal sealed class FlaggedMessage : MessageBase
    {
        private bool _isEnabled;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            // Private setter, so IsEnabled changes only through the constructor; the one-argument
            // constructor leaves it false.
            private set
            {
                _isEnabled = value;
            }
        }

        public FlaggedMessage(object invoker)
            : base(invoker)
        {
        }

        public FlaggedMessage(object invoker, bool isEnabled)
            : base(invoker)
        {
            IsEnabled = isEnabled;
        }
    }
    internal sealed class WrappedMessage : MessageBase
    {
        public WrappedMessage(object invoker)
            : base(invoker)
        {
        }
    }
}
