/*
 * Standard OpenID Connect scopes, where offline_access asks for a refresh token; the certificate
 * list is empty.
 */
namespace App.Claims
{
    internal static class AuthorityResolver
    {
        public static readonly string[] BlueKeyScopesArray = { "openid", "profile", "offline_access" };
        public static readonly string[] BlueKeyCertificatesArray = new string[0];
    }
}
