/*
 * Holds the NoUserOrCardFound digital card status string, which equals the constant's name.
 */
namespace App.Claims
{
    internal static class DigitalCardStatusConstants
    {
        public const string NoUserOrCardFound = "NoUserOrCardFound";
    }
}
