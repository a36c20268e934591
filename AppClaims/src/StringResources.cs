/*
 * Looks up CurrentItemOpenText in AppResources by its own name on every access, using the current
 * UI culture.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    internal static class StringResources
    {
        public static string CurrentItemOpenText => AppResources.ResourceManager.GetString(nameof(CurrentItemOpenText));
    }
}
