namespace App.Claims
{
    internal static class NavigationConstants
    {
        public const string ClaimFailed = "ClaimFailed";
        public const string ClaimSuccessful = "ClaimSuccessful";
        public const string CreditCardInput = "CreditCardInput";
        public const string FlextrasCategoryServicePage = "FlextrasCategoryServicePage";
        public const string FlextrasServicePage = "FlextrasServicePage";
        public const string HomeViewModel = "HomeViewModel";
        public const string OshcClaimPage = "OshcClaimPage";
        public const string PdfPreview = "PdfPreview";
    }
}
