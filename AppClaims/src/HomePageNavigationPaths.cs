/*
 * Path strings for the direct debit and payment option full-page links.
 */
namespace App.Claims
{
    internal static class HomePageNavigationPaths
    {
        public const string PaymentManageDirectDebitFullPageLinkPath = "direct-debit";
        public const string PaymentsFullPageLinkPath = "payment-option";
    }
}
