/*
 * Four string constants, each set to exactly its own field name, grouped in one static class.
 */
namespace App.Claims
{
    internal static class NavigationKey
    {
        public const string LoggedInLandingPage = "LoggedInLandingPage";
        public const string ManageDirectDebit = "ManageDirectDebit";
        public const string OneOffPaymentScreen = "OneOffPaymentScreen";
        public const string PaymentFlowScreen = "PaymentFlowScreen";
    }
}
