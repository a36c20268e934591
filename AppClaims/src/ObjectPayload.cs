/*
 * Payload message that only passes its value to the base constructor.
 */
namespace App.Claims
{
    internal sealed class ObjectPayload : PayloadHolder
    {
        public ObjectPayload(object value)
            : base(value)
        {
        }
    }
}
