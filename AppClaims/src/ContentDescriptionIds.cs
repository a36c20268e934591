/*
 * Holds the content description text for back buttons.
 */
namespace App.Claims
{
    internal static class ContentDescriptionIds
    {
        public const string BackContentDescription = "Back";
    }
}
