/*
 * Route and screen identifiers. Most are short route names, one is a full type name, and
 * PaymentAssistance is its own name. Messaging shares "chat" with Routes.ChangeChatRoute.
 */
namespace App.Claims
{
    internal static class RouteConstants
    {
        public const string Bravavel_App_AccountModule_Activity_UpdateAddressActivity = "address-entry";
        public const string Bravavel_App_AccountModule_Activity_UpdateAddressProceedActivity = "Bravavel.App.AccountModule.Activity.UpdateAddressProceedActivity";
        public const string Bravavel_App_AccountModule_Activity_UpdatePhoneActivity = "phone-edit";
        public const string DirectDebitReview = "payment-review";
        public const string Messaging = "chat";
        public const string PaymentAssistance = "PaymentAssistance";
    }
}
