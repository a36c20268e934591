namespace App.Claims
{
    internal static class RouteConstants
    {
        public const string Bravavel_App_AccountModule_Activity_UpdateAddressActivity = "Bravavel.App.AccountModule.Activity.UpdateAddressActivity";
        public const string Bravavel_App_AccountModule_Activity_UpdateAddressProceedActivity = "Bravavel.App.AccountModule.Activity.UpdateAddressProceedActivity";
        public const string Bravavel_App_AccountModule_Activity_UpdatePhoneActivity = "Bravavel.App.AccountModule.Activity.UpdatePhoneActivity";
        public const string DirectDebitReview = "DirectDebitReview";
        public const string Messaging = "Messaging";
        public const string PaymentAssistance = "PaymentAssistance";
    }
}
