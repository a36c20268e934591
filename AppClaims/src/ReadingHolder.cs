/*
 * Message that pairs a payload with a home-screen item exposed as Reading.
 */
namespace App.Claims
{
    internal sealed class ReadingHolder : PayloadHolder
    {
        public ReadingHolder(object? payload, HomeScreenItem reading) : base(payload)
        {
            Reading = reading;
        }

        public HomeScreenItem Reading { get; }
    }
}
