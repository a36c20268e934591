/*
 * Looks up an app resource string by its name; ResourceManager returns null for an unknown name.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class PlatformServices
    {
        public static string GetResource(string name) => AppResources.ResourceManager.GetString(name);
    }
}
