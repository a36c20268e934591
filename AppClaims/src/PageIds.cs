/*
 * Page identifiers of the home screen and the main tabbed screen, grouped in a nested class.
 */
namespace App.Claims
{
    internal static class PageIds
    {
        internal static class MyBravavelApp
        {
            public const string HomeScreen = "HomeScreen";
            public const string MainTabbedScreen = "MainTabbedScreen";
        }
    }
}
