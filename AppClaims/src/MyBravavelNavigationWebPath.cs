namespace App.Claims
{
    /// <summary>
    /// Paths of the member website's pages that the app opens (the web redirect paths of ConfigurationDefaults).
    /// </summary>
    internal static class MyBravavelNavigationWebPath
    {
        public const string ManageMyPayment = "payment/change-payment-details";

        public const string MakePayment = "payment/once-off-payment";
    }
}
