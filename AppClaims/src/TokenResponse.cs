/*
 * Reads an OAuth token endpoint reply by mapping its snake_case keys.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    internal sealed class TokenResponse
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Kept as text, so a caller needing a lifetime must parse it.
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public string ExpiresIn { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

    }
}
