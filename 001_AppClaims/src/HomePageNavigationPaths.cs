namespace App.Claims
{
    internal static class HomePageNavigationPaths
    {
        public const string PaymentManageDirectDebitFullPageLinkPath = "PaymentManageDirectDebitFullPageLinkPath";
        public const string PaymentsFullPageLinkPath = "PaymentsFullPageLinkPath";
    }
}
