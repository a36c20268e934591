/*
 * Message that pairs a payload with a claim snapshot held as its destination.
 */
namespace App.Claims
{
    internal sealed class DestinationHolder : PayloadHolder
    {
        public DestinationHolder(object? payload, ClaimSnapshot destination) : base(payload)
        {
            Destination = destination;
        }

        public ClaimSnapshot Destination { get; }
    }
}
