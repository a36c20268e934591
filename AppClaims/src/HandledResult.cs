namespace App.Claims
{
    /// <inheritdoc/>
    internal sealed class HandledResult : PayloadHolder, Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessage
    {
        private bool isHandled;

        /// <summary>
        /// The handled flag is set once here; its setter is private, so callers cannot change it
        /// afterwards.
        /// </summary>
        public HandledResult(bool isHandled)
        {
            this.IsHandled = isHandled;
        }

        /// <summary>
        /// Gets a value indicating whether the result was handled.
        /// </summary>
        public bool IsHandled
        {
            get => this.isHandled;

            private set => this.isHandled = value;
        }
    }
}
