/*
 * Gives the contact screen the nearest-centre page identifier.
 */
namespace App.Claims
{
    internal static class PageIdentifierConstants
    {
        public const string ContactScreen = "nearest-centre";
    }
}
