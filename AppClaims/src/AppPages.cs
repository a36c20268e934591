/*
 * Holds the page name MakeAClaim as a string constant.
 */
namespace App.Claims
{
    internal static class AppPages
    {
        public const string MakeAClaim = "MakeAClaim";
    }
}
