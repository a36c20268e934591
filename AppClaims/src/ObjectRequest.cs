/*
 * Request message that only passes its value to the base constructor.
 */
namespace App.Claims
{
    internal sealed class ObjectRequest : PayloadHolder
    {
        public ObjectRequest(object value)
            : base(value)
        {
        }
    }
}
