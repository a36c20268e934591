/*
 * Message that pairs a payload with a card configuration exposed as Value.
 */
namespace App.Claims
{
    internal sealed class ValueHolder : PayloadHolder
    {
        public ValueHolder(object? payload, CardConfiguration value) : base(payload)
        {
            Value = value;
        }

        public CardConfiguration Value { get; }
    }
}
