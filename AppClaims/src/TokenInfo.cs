namespace App.Claims
{
    using System;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;

    /// <summary>
    /// JWT response class.
    /// </summary>
    internal sealed class TokenInfo
    {
        /// <summary>
        /// Instances come only from Parse, so properties are set once and never change afterward.
        /// </summary>
        private TokenInfo()
        {
        }

        /// <summary>
        /// Gets issuer .
        /// </summary>
        public string Issuer { get; private set; }

        /// <summary>
        /// Gets valid to.
        /// </summary>
        public DateTimeOffset ValidTo { get; private set; }

        /// <summary>
        /// gets valid from.
        /// </summary>
        public DateTimeOffset ValidFrom { get; private set; }

        /// <summary>
        /// Gets issued at.
        /// </summary>
        public DateTimeOffset IssuedAt { get; private set; }

        /// <summary>
        /// Gets Audiences.
        /// </summary>
        public string[] Audiences { get; private set; }

        /// <summary>
        /// Gets the first claim value.
        /// </summary>
        public string FirstClaim { get; private set; }

        /// <summary>
        /// Gets the second claim value.
        /// </summary>
        public string SecondClaim { get; private set; }

        /// <summary>
        /// Gets the third claim value.
        /// </summary>
        public string ThirdClaim { get; private set; }

        /// <summary>
        /// Gets the fourth claim value.
        /// </summary>
        public string FourthClaim { get; private set; }

        /// <summary>
        /// Gets the optional date claim value.
        /// </summary>
        public DateTimeOffset? OptionalClaim { get; private set; }

        /// <summary>
        /// Gets the fifth claim value.
        /// </summary>
        public string FifthClaim { get; private set; }

        /// <summary>
        /// Gets the sixth claim value.
        /// </summary>
        public string SixthClaim { get; private set; }

        /// <summary>
        /// Gets the seventh claim value.
        /// </summary>
        public string SeventhClaim { get; private set; }

        /// <summary>
        /// Decodes the specified string value which represents JSON Web Token.
        /// </summary>
        /// <param name="jwt">JSON Web Token.</param>
        /// <returns>JWT data.</returns>
        public static TokenInfo Parse(string jwt)
        {
            // ReadJwtToken only decodes the token; signature, issuer and lifetime are not
            // validated, so these values must not be relied on as proof of identity.
            var handler = new JwtSecurityTokenHandler();
            try
            {
                // Malformed input, including null or empty text, throws here and is turned into a
                // null result below.
                var token = handler.ReadJwtToken(jwt);
                // Property names do not follow claim order: FirstClaim reads "email" and
                // FourthClaim reads "memberNumber", so check the claim key before renaming
                // anything.
                return new TokenInfo()
                {
                    Issuer = token.Issuer,
                    ValidFrom = token.ValidFrom,
                    ValidTo = token.ValidTo,
                    IssuedAt = token.IssuedAt,
                    Audiences = token.Audiences.ToArray(),
                    FourthClaim = token.GetClaimValue("memberNumber"),
                    ThirdClaim = token.GetClaimValue("LPSIG"),
                    FirstClaim = token.GetClaimValue("email"),
                    SecondClaim = token.GetClaimValue("memberSuffix"),
                    OptionalClaim = token.GetClaimDateTimeOffset("sessionExpiry"),
                    FifthClaim = token.GetClaimValue("sessionIdentifier"),
                    SixthClaim = token.GetClaimValue("sixthClaim"),
                    SeventhClaim = token.GetClaimValue("seventhClaim"),
                };
            }
            catch
            {
                /*
                 * JWT is invalid - eat all errors.
                 */
                return null;
            }
        }
    }
}
