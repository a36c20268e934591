/*
 * Four error code strings in lower snake case, nested under ErrorCodes: blocked access, expired
 * password, required password reset and invalid tenant.
 */
namespace App.Claims
{
    internal static class AuthenticationConstants
    {
        internal static class ErrorCodes
        {
            public const string ErrorBlockedAccess = "blocked_access";
            public const string ErrorExpiredPassword = "expired_password";
            public const string ErrorPasswordResetRequired = "password_reset_required";
            public const string ErrorInvalidTenant = "invalid_tenant";
        }
    }
}
