/*
 * nameof makes the value the constant's own name and keeps them in step when the constant is
 * renamed.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Constants
{
    internal static class HandledExceptions
    {
        public const string ClaimsApiResultButErrorSubmittingClaim = nameof(ClaimsApiResultButErrorSubmittingClaim);
    }
}
