/*
 * Turns the access token from an OIDC login or refresh result into a JSON-serializable record of
 * token strings, validity times and user claims. Both factories parse the access token with
 * TokenInfo.Parse and pass it to Create, which copies the parsed times and claims next to the raw
 * access and refresh tokens. Failure is reported through the error out parameter with a null
 * return rather than by an exception.
 */
using System;
using App.Claims;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Model.Auth
{
    internal class BffApiTokenDetails
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "valid_to")]
        public DateTimeOffset ValidTo { get; set; }

        [JsonProperty(PropertyName = "valid_from")]
        public DateTimeOffset ValidFrom { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "issued_at")]
        public DateTimeOffset IssuedAt { get; set; }

        [JsonProperty(PropertyName = "issuer")]
        public string Issuer { get; set; }

        [JsonProperty(PropertyName = "oid")]
        public Guid Oid { get; set; }

        [JsonProperty(PropertyName = "hashedOid")]
        public string HashedOid { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "mobile")]
        public string Mobile { get; set; }

        [JsonProperty(PropertyName = "last_login")]
        public DateTimeOffset? LastLogin { get; set; }

        /// <summary>
        /// The id token the other version's handlers send; the running program leaves it unset, and unset it is not written.
        /// </summary>
        [JsonProperty(PropertyName = "id_token", NullValueHandling = NullValueHandling.Ignore)]
        public string IdToken { get; set; }

        /// <summary>
        /// Any exception in parsing or in Create is caught and turned into a null return with error
        /// set, including a null result or a third claim that is not a GUID; on success error is
        /// null.
        /// </summary>
        public static BffApiTokenDetails FromLoginResult(LoginResult result, out string error)
        {
            try
            {
                var jwtToken = TokenInfo.Parse(result.AccessToken);
                error = null;
                return Create(result.AccessToken, result.RefreshToken, jwtToken);
            }
            catch (Exception e)
            {
                error = "Failed to decode JwtToken: " + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Same flow as FromLoginResult, fed from a refresh result instead of a login result.
        /// </summary>
        public static BffApiTokenDetails FromRefreshResult(RefreshTokenResult result, out string error)
        {
            try
            {
                var jwtToken = TokenInfo.Parse(result.AccessToken);
                error = null;
                return Create(result.AccessToken, result.RefreshToken, jwtToken);
            }
            catch (Exception e)
            {
                error = "Failed to decode JwtToken: " + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Claims map by position: the third becomes Oid through Guid.Parse, which throws on a
        /// non-GUID value, the second becomes Email, the fourth HashedOid, the fifth Mobile, and
        /// the optional one LastLogin.
        /// </summary>
        private static BffApiTokenDetails Create(
            string accessToken,
            string refreshToken,
            TokenInfo jwtToken)
        {
            return new BffApiTokenDetails
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken,
                ValidFrom = jwtToken.ValidFrom,
                ValidTo = jwtToken.ValidTo,
                IssuedAt = jwtToken.IssuedAt,
                Issuer = jwtToken.Issuer,
                HashedOid = jwtToken.FourthClaim,
                Oid = Guid.Parse(jwtToken.ThirdClaim),
                Email = jwtToken.SecondClaim,
                Mobile = jwtToken.FifthClaim,
                LastLogin = jwtToken.OptionalClaim,
            };
        }
    }
}
