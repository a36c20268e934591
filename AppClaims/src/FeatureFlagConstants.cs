/*
 * Holds the feature flag key recording whether the JWT sign-in method was viewed.
 */
namespace App.Claims
{
    internal static class FeatureFlagConstants
    {
        public const string JwtSigninMethodViewed = "featureFlag.jwtSigninMethodViewed";
    }
}
