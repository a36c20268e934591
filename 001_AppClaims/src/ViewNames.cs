namespace App.Claims
{
    internal static class ViewNames
    {
        public const string ClaimFormPopupPage = "ClaimFormPopupPage";
        public const string DirectDebitView = "DirectDebitView";
        public const string HomeScreenView = "HomeScreenView";
        public const string MainView = "MainView";
        public const string ManageDirectDebitView = "ManageDirectDebitView";
        public const string NewsFeedViewName = "NewsFeedViewName";
        public const string RegistrationOptionUnregisteredViewName = "RegistrationOptionUnregisteredViewName";
        public const string UpdateDirectDebitView = "UpdateDirectDebitView";
    }
}
