/*
 * View name constants; HomeScreenView and MainView share the value "home", so a comparison against
 * either one matches both.
 */
namespace App.Claims
{
    internal static class ViewNames
    {
        /// <summary>
        /// The first four values are short lower-case strings; the rest equal their constant names.
        /// </summary>
        public const string ClaimFormPopupPage = "popup";
        public const string DirectDebitView = "direct-debit";
        public const string HomeScreenView = "home";
        public const string MainView = "home";
        public const string ManageDirectDebitView = "ManageDirectDebitView";
        public const string NewsFeedViewName = "NewsFeedViewName";
        public const string RegistrationOptionUnregisteredViewName = "RegistrationOptionUnregisteredViewName";
        public const string UpdateDirectDebitView = "UpdateDirectDebitView";
    }
}
