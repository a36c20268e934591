// Signs and reads the sign-in stand-in's JWTs (RS256, a key made at start) and publishes the key as a JWKS.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Server.SignIn
{
    public sealed class TokenIssuer : IDisposable
    {
        private readonly RSA rsa = RSA.Create(2048);

        public string KeyId { get; } = Guid.NewGuid().ToString("N");

        public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromHours(1);

        public string Sign(JObject payload)
        {
            var header = new JObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = KeyId };
            var input = Base64Url(Encoding.UTF8.GetBytes(header.ToString(Formatting.None))) + "." +
                        Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            var signature = rsa.SignData(Encoding.ASCII.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return input + "." + Base64Url(signature);
        }

        // The payload of a token this issuer signed and that has not expired; otherwise null.
        public JObject Read(string jwt)
        {
            var parts = jwt?.Split('.');
            if (parts == null || parts.Length != 3)
            {
                return null;
            }

            try
            {
                var valid = rsa.VerifyData(
                    Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]),
                    FromBase64Url(parts[2]),
                    HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1);
                if (!valid)
                {
                    return null;
                }

                var payload = JObject.Parse(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
                var exp = payload.Value<long?>("exp");
                return exp.HasValue && exp.Value > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? payload : null;
            }
            catch (Exception e) when (e is FormatException || e is JsonException)
            {
                return null;
            }
        }

        public JObject Jwks()
        {
            var key = rsa.ExportParameters(false);
            return new JObject
            {
                ["keys"] = new JArray
                {
                    new JObject
                    {
                        ["kty"] = "RSA",
                        ["use"] = "sig",
                        ["alg"] = "RS256",
                        ["kid"] = KeyId,
                        ["n"] = Base64Url(key.Modulus),
                        ["e"] = Base64Url(key.Exponent),
                    },
                },
            };
        }

        // The at_hash of an ID token: the left half of the access token's SHA-256, base64url.
        public static string HalfHash(string value)
        {
            var hash = SHA256.HashData(Encoding.ASCII.GetBytes(value));
            return Base64Url(hash.AsSpan(0, hash.Length / 2).ToArray());
        }

        public static string Base64Url(byte[] bytes) =>
            Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        public static byte[] FromBase64Url(string text)
        {
            var base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + ((4 - (base64.Length % 4)) % 4), '='));
        }

        public static string NewHandle() => Base64Url(RandomNumberGenerator.GetBytes(32));

        public void Dispose() => rsa.Dispose();
    }
}
