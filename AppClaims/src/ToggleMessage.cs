/*
 * Payload message with an enabled flag fixed at construction; the one-argument constructor leaves
 * the flag false.
 */
namespace App.Claims
{
    internal sealed class ToggleMessage : PayloadHolder
    {
        private bool isEnabled;

        public ToggleMessage(object value)
            : base(value)
        {
        }

        public ToggleMessage(object value, bool isEnabled)
            : base(value)
        {
            this.IsEnabled = isEnabled;
        }

        public bool IsEnabled
        {
            get => this.isEnabled;
            private set => this.isEnabled = value;
        }
    }
}
