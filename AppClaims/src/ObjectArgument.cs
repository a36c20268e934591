/*
 * Payload message that only passes its value to the base constructor.
 */
namespace App.Claims
{
    internal sealed class ObjectArgument : PayloadHolder
    {
        public ObjectArgument(object value)
            : base(value)
        {
        }
    }
}
