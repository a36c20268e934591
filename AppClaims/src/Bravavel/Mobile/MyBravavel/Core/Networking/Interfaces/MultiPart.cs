/*
 * Holds the multipart boundary string; it is a const so that attributes can reference it.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    internal static class MultiPart
    {
        public const string Boundary = "----MyBravavelBoundary";
    }
}
