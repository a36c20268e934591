/*
 * Reason codes with explicit, non-sequential numbers, including -1; casting an unlisted code gives
 * an unnamed value, not an error.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    internal enum PaymentRejectionReason
    {
        ReferToFinancialInstitution = 0,
        PickUpNewCard = 4,
        InvalidCardNumber = 14,
        NoCreditAccount = 39,
        CardReportedLost = 41,
        InsufficientFunds = 51,
        ExpiredCard = 54,
        ReferToPayPal =-1
    }
}
