/*
 * Claim payment methods numbered 0–7; Unknown is 0, the value of any unset field.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ClaimPaymentMethod
    {
        Unknown = 0,
        Cash = 1,
        Eft = 2,
        Cpos = 3,
        Eclipse = 4,
        BulkBill = 5,
        Cheque = 6,
        Hicaps = 7
    }
}
