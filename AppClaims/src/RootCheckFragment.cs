/*
 * Intent data key whose value is the same as its constant's name.
 */
namespace App.Claims
{
    internal static class RootCheckFragment
    {
        public const string ShowRootCheckIntentDataKey = "ShowRootCheckIntentDataKey";
    }
}
