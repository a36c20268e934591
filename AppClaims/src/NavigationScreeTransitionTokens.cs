/*
 * Tokens for the intermediate and leaf screens of extras navigation.
 */
namespace App.Claims
{
    internal static class NavigationScreeTransitionTokens
    {
        public const string ExtrasIntermediate = "ExtrasIntermediate";
        public const string ExtrasLeaf = "ExtrasLeaf";
    }
}
