/*
 * Message that pairs a payload with a device-capabilities Position value.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    internal sealed class PositionHolder : PayloadHolder
    {
        public PositionHolder(object? payload, Position position) : base(payload)
        {
            Position = position;
        }

        public Position Position { get; }
    }
}
