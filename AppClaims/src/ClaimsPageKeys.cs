/*
 * Holds key strings for the direct debit and claim payment details pages and sections.
 */
namespace App.Claims
{
    internal static class ClaimsPageKeys
    {
        /// <summary>
        /// Unlike the other keys, this value differs from its constant name.
        /// </summary>
        public const string AddDirectDebitPage = "direct-debit";
        public const string AddDirectDebitSectionKey = "AddDirectDebitSectionKey";
        public const string CheckAddDirectDebitWithBackstackPage = "CheckAddDirectDebitWithBackstackPage";
        public const string ClaimPaymentDetailsSectionKey = "ClaimPaymentDetailsSectionKey";
    }
}
