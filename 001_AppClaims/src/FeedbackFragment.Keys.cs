namespace App.Claims
{
    public partial class FeedbackFragment
    {
        private const string TYPE_SELETED = "TYPE_SELETED";
        private const string FEATURE_SELETED = "FEATURE_SELETED";
        private const string DESCRIPTION_TEXT = "DESCRIPTION_TEXT";
        private const string INCLUDE_SYSTEM_DATA = "INCLUDE_SYSTEM_DATA";
        private const string SHARE_CONTACT_DETAILS = "SHARE_CONTACT_DETAILS";
        private const string IS_CONTACT_DETAILS_LOADED = "IS_CONTACT_DETAILS_LOADED";
        private const string CONTACT_NAME = "CONTACT_NAME";
        private const string CONTACT_NUMBER = "CONTACT_NUMBER";
        private const string CONTACT_EMAIL_ADDRESS = "CONTACT_EMAIL_ADDRESS";
    }
}
