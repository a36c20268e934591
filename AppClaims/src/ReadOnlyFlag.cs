/*
 * Message with a payload and a flag that is fixed at construction.
 */
namespace App.Claims
{
    internal sealed class ReadOnlyFlag : PayloadHolder
    {
        public ReadOnlyFlag(object? payload, bool isSet) : base(payload)
        {
            IsSet = isSet;
        }

        public bool IsSet { get; }
    }
}
