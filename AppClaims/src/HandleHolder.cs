/*
 * Message with no payload that carries a DigitalCard3 connection.
 */
namespace App.Claims
{
    internal sealed class HandleHolder : PayloadHolder
    {
        public HandleHolder(DigitalCard3 connection)
        {
            Connection = connection;
        }

        public DigitalCard3 Connection { get; }
    }
}
