/*
 * Authorization prefix; its trailing space separates it from the token that follows.
 */
namespace App.Claims
{
    internal static class SecurityConstants
    {
        public const string BearerHeaderPrefix = "Bearer ";
    }
}
