/*
 * Notice message that only passes its value to the base constructor.
 */
namespace App.Claims
{
    internal sealed class ObjectNotice : PayloadHolder
    {
        public ObjectNotice(object value)
            : base(value)
        {
        }
    }
}
