/*
 * Holds one error code string whose value is the constant's own name.
 */
namespace App.Claims
{
    internal static class ErrorApiErrorCodes
    {
        public const string InvalidUpiEnLoginRemember = "InvalidUpiEnLoginRemember";
    }
}
