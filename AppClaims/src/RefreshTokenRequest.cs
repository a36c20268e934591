/*
 * Form fields for an OAuth 2.0 refresh grant; GrantType has no setter, so it always sends
 * refresh_token.
 */
namespace App.Claims
{
    using Refit;

    internal sealed class RefreshTokenRequest
    {
        [AliasAs("grant_type")]
        public string GrantType => "refresh_token";

        [AliasAs("refresh_token")]
        public string RefreshToken { get; set; }

        [AliasAs("scope")]
        public string Scope { get; set; }
    }
}
