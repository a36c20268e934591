/*
 * Gives the MakeItYours label the auth-start navigation key.
 */
namespace App.Claims
{
    internal static class NavigationLabels
    {
        public const string MakeItYours = "auth-start";
    }
}
