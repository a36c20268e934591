/*
 * Storage keys, each holding its own constant name through nameof, for the last location and the
 * last nearest centre.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Constants
{
    internal static class Storage
    {
        public const string PancreaticAwarenessWeekLastLocation = nameof(PancreaticAwarenessWeekLastLocation);

        public const string PancreaticAwarenessWeekLastNearestCentre = nameof(PancreaticAwarenessWeekLastNearestCentre);
    }
}
