/*
 * Form fields for an OAuth 2.0 password grant token request, named through Refit aliases.
 */
namespace App.Claims
{
    using Refit;

    internal sealed class PasswordTokenRequest
    {
        /// <summary>
        /// Getter only, so every request sends grant_type=password.
        /// </summary>
        [AliasAs("grant_type")]
        public string GrantType => "password";

        [AliasAs("username")]
        public string Username { get; set; }

        [AliasAs("password")]
        public string Password { get; set; }

        [AliasAs("scope")]
        public string Scope { get; set; }
    }
}
