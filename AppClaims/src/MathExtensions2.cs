/*
 * Holds independent extension helpers that share no state: float degree and radian conversion, a
 * 2xx test for HttpStatusCode, a null-or-empty test for sequences, a Json.NET deserialize attempt
 * that reports failure instead of throwing, and claim lookups on a JwtSecurityToken.
 */
using System;
using Math = System.Math;

#nullable disable

namespace App.Claims
{
    internal static class MathExtensions2
    {
        public static float ToRadians(this float value)
        {
            // Example: 90 becomes 90 / 180 * pi, about 1.5708. The product is a double because
            // Math.PI is a double, and it is then narrowed back to float.
            return Convert.ToSingle(((value / 180) * Math.PI));
        }

        public static float ToDegrees(this float value)
        {
            return Convert.ToSingle(((value * 180) / Math.PI));
        }
	}

    internal static class HttpStatusCodeExtensions
    {
        public static bool IsSuccessStatusCode(this System.Net.HttpStatusCode statusCode)
        {
            // Both bounds are inclusive, so 200 and 299 pass while 199 and 300 do not.
            return ((int)statusCode >= 200 && (int)statusCode <= 299);
        }
    }

    internal static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<e>(this System.Collections.Generic.IEnumerable<e> source)
        {
            // Any stops at the first element, so at most one item of the sequence is enumerated.
            return (source == null || !System.Linq.Enumerable.Any(source));
        }
    }

    internal static class JsonExtensions
    {
        /// <summary>
        /// Returns false with a default result for a null or empty string, and also for any
        /// exception thrown during deserialization.
        /// </summary>
        public static bool TryDeserialize<e>(string json, out e result)
        {
			bool hasContent = !string.IsNullOrEmpty(json);
            if (hasContent) // IF We have content to try...
            {
                try
            {
                    result = Newtonsoft.Json.JsonConvert.DeserializeObject<e>(json); // Try to convert to the expected type
                return true; // And sucessfully worked
                }
                catch { }
            }

            result = default(e); // Either nothing to convert, or wrong type.
            return false; // Unsucessful
        }
    }

    internal static class JwtExtensions
    {
        public static string GetClaimValue(this System.IdentityModel.Tokens.Jwt.JwtSecurityToken token, string claimType)
        {
            System.Security.Claims.Claim targetClaim;
            // String == is ordinal and case-sensitive. When several claims share a type, the first
            // one in token order wins.
            targetClaim = System.Linq.Enumerable.FirstOrDefault(token.Claims, c => c.Type == claimType);

            if (targetClaim == null)
            {
                return null;
            }

            return targetClaim.Value;
        }

        public static System.DateTimeOffset? GetClaimDateTimeOffset(this System.IdentityModel.Tokens.Jwt.JwtSecurityToken token, string claimType)
        {
            var claimValue = token.GetClaimValue(claimType);
            long timestamp;
            // The claim is read as Unix seconds, so "0" gives the epoch at offset zero. A missing
            // or non-numeric value gives null.
            if (string.IsNullOrEmpty(claimValue) || !long.TryParse(claimValue, out timestamp))
            {
                return null;
            }

            return System.DateTimeOffset.FromUnixTimeSeconds(timestamp);
        }
	}
}
