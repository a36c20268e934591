/*
 * Short constant names for Android view ids from the generated Resource.Id class. Each constant
 * equals the id of the layout view with the matching snake-case name, so views can be looked up
 * through these constants.
 */
namespace App.Claims
{
    internal static class DroidConstants
    {
        public const int AccountNameText = Resource.Id.account_name_text;
        public const int DigitalCardNeedInternetTextView = Resource.Id.digital_card_need_internet_text_view;
        public const int Divider = Resource.Id.divider;
        public const int GhAppQueueDescriptionTxtView = Resource.Id.gh_app_queue_description_txt_view;
        public const int LearnMoreButton = Resource.Id.learn_more_button;
        public const int LoginGroup = Resource.Id.login_group;
        public const int MyAccountListView = Resource.Id.my_account_list_view;
        public const int NoCoverageDetailsToolbar = Resource.Id.no_coverage_details_toolbar;
        public const int SwitchDigitalCard = Resource.Id.switch_digital_card;
        public const int TextViewSelecte = Resource.Id.text_view_selecte;
    }
}
