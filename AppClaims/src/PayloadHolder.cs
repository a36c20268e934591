/*
 * Abstract base for message-bus messages; each carries an optional payload that derived classes
 * may replace.
 */
namespace App.Claims
{
    public abstract class PayloadHolder : Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessage
    {
        protected PayloadHolder() : this(null)
        {
        }

        protected PayloadHolder(object? payload)
        {
            Payload = payload;
        }

        public object? Payload { get; protected set; }
    }
}
