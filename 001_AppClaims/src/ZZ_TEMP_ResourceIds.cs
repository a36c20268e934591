// Temporary: resource ids the start path uses, until the generated Resource classes arrive (the lead deletes this file).
namespace Bravavel.Mobile.MyBravavel.Droid
{
    public partial class Resource
    {
        public partial class Animation
        {
            public const int fade_in = 2130771968;
            public const int fade_out = 2130771969;
            public const int slide_in_left = 2130771970;
            public const int slide_in_right = 2130771971;
            public const int slide_out_left = 2130771972;
            public const int slide_out_right = 2130771973;
        }

        public partial class Color
        {
            public const int black_54 = 2131101952;
            public const int brand_orange = 2131101953;
            public const int grey50 = 2131101954;
        }

        public partial class Drawable
        {
            public const int ic_hamburger = 2131233024;
        }

        public partial class Id
        {
            public const int actionBarDivider_actionBar = 2131364096;
            public const int blurView_headerView = 2131364097;
            public const int btn_get_started = 2131364098;
            public const int btn_setup_id = 2131364099;
            public const int cl_button_container = 2131364100;
            public const int coverDivider_overlay = 2131364101;
            public const int feedbackDivider_overlay = 2131364102;
            public const int fl_indicator = 2131364103;
            public const int greetingDynamicMessage_actionBar = 2131364104;
            public const int greetingDynamicMessage_overlay = 2131364105;
            public const int greetingMessage_actionBar = 2131364106;
            public const int greetingName_actionBar = 2131364107;
            public const int headerView = 2131364108;
            public const int main = 2131364109;
            public const int nestedScroll_header = 2131364110;
            public const int profileIcon_actionBar = 2131364111;
            public const int recyclerview_homeScreen = 2131364112;
            public const int settings_actionBar = 2131364113;
            public const int signoutDivider_overlay = 2131364114;
            public const int termsDivider_overlay = 2131364115;
            public const int tv_loading = 2131364116;
            public const int vp_pager = 2131364117;
        }

        public partial class Layout
        {
            public const int frame_layout_home_screen = 2131560704;
            public const int frame_layout_settings = 2131560705;
            public const int main_activity_layout = 2131560706;
            public const int onboarding_viewpager = 2131560707;
        }

        public partial class Raw
        {
            public const int onboarding_page_1 = 2131886080;
            public const int onboarding_page_2 = 2131886081;
            public const int onboarding_page_3 = 2131886082;
            public const int onboarding_page_3_overlay = 2131886083;
            public const int onboarding_page_4 = 2131886084;
        }

        public partial class String
        {
            public const int anot_time = 2131953920;
            public const int onboarding_description_1 = 2131953921;
            public const int onboarding_description_2 = 2131953922;
            public const int onboarding_description_3 = 2131953923;
            public const int onboarding_description_4 = 2131953924;
            public const int onboarding_title_1 = 2131953925;
            public const int onboarding_title_2 = 2131953926;
            public const int onboarding_title_3 = 2131953927;
            public const int onboarding_title_4 = 2131953928;
            public const int update_now = 2131953929;
            public const int update_prompt_message = 2131953930;
        }

        public partial class Style
        {
            public const int MyBravavelTextStyle_B0 = 2132019456;
            public const int MyBravavelTextStyle_B1 = 2132019457;
        }
    }
}
