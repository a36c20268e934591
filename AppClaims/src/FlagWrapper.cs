/*
 * Message with no payload that carries one read-only boolean flag.
 */
namespace App.Claims
{
    internal sealed class FlagWrapper : PayloadHolder
    {
        public FlagWrapper(bool flag)
        {
            Flag = flag;
        }

        public bool Flag { get; }
    }
}
