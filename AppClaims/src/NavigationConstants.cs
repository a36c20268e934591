/*
 * Navigation keys for claim outcomes, credit card input, extras services, home and PDF preview.
 * The values mix PascalCase names with hyphenated lower-case routes.
 */
namespace App.Claims
{
    internal static class NavigationConstants
    {
        public const string ClaimFailed = "ClaimFailed";
        public const string ClaimSuccessful = "ClaimSuccessful";
        public const string CreditCardInput = "credit-card-input";
        public const string FlextrasCategoryServicePage = "FlextrasCategoryServicePage";
        public const string FlextrasServicePage = "service-detail";
        public const string HomeViewModel = "home";
        public const string OshcClaimPage = "OshcClaimPage";
        public const string PdfPreview = "pdf-viewer";
    }
}
