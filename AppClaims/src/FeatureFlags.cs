/*
 * Holds one feature flag name whose value matches the constant's name.
 */
namespace App.Claims
{
    internal static class FeatureFlags
    {
        public const string PS_DD_DateConfig = "PS_DD_DateConfig";
    }
}
