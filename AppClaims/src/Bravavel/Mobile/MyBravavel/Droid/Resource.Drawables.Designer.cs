namespace Bravavel.Mobile.MyBravavel.Droid {
    /// <summary>
    ///  Auto-generated class.
    /// </summary>
    public partial class Resource {
        
        public partial class Drawable {
            
            public const int abc_ab_share_pack_mtrl_alpha = 2131230760;
            
            public const int abc_action_bar_item_background_material = 2131230761;
            
            public const int abc_btn_borderless_material = 2131230762;
            
            public const int abc_btn_check_material = 2131230763;
            
            public const int abc_btn_check_material_anim = 2131230764;
            
            public const int abc_btn_check_to_on_mtrl_000 = 2131230765;
            
            public const int abc_btn_check_to_on_mtrl_015 = 2131230766;
            
            public const int abc_btn_colored_material = 2131230767;
            
            public const int abc_btn_default_mtrl_shape = 2131230768;
            
            public const int abc_btn_radio_material = 2131230769;
            
            public const int abc_btn_radio_material_anim = 2131230770;
            
            public const int abc_btn_radio_to_on_mtrl_000 = 2131230771;
            
            public const int abc_btn_radio_to_on_mtrl_015 = 2131230772;
            
            public const int abc_btn_switch_to_on_mtrl_00001 = 2131230773;
            
            public const int abc_btn_switch_to_on_mtrl_00012 = 2131230774;
            
            public const int abc_cab_background_internal_bg = 2131230775;
            
            public const int abc_cab_background_top_material = 2131230776;
            
            public const int abc_cab_background_top_mtrl_alpha = 2131230777;
            
            public const int abc_control_background_material = 2131230778;
            
            public const int abc_dialog_material_background = 2131230779;
            
            public const int abc_edit_text_material = 2131230780;
            
            public const int abc_ic_ab_back_material = 2131230781;
            
            public const int abc_ic_arrow_drop_right_black_24dp = 2131230782;
            
            public const int abc_ic_clear_material = 2131230783;
            
            public const int abc_ic_commit_search_api_mtrl_alpha = 2131230784;
            
            public const int abc_ic_go_search_api_material = 2131230785;
            
            public const int abc_ic_menu_copy_mtrl_am_alpha = 2131230786;
            
            public const int abc_ic_menu_cut_mtrl_alpha = 2131230787;
            
            public const int abc_ic_menu_overflow_material = 2131230788;
            
            public const int abc_ic_menu_paste_mtrl_am_alpha = 2131230789;
            
            public const int abc_ic_menu_selectall_mtrl_alpha = 2131230790;
            
            public const int abc_ic_menu_share_mtrl_alpha = 2131230791;
            
            public const int abc_ic_search_api_material = 2131230792;
            
            public const int abc_ic_voice_search_api_material = 2131230793;
            
            public const int abc_item_background_holo_dark = 2131230794;
            
            public const int abc_item_background_holo_light = 2131230795;
            
            public const int abc_list_divider_material = 2131230796;
            
            public const int abc_list_divider_mtrl_alpha = 2131230797;
            
            public const int abc_list_focused_holo = 2131230798;
            
            public const int abc_list_longpressed_holo = 2131230799;
            
            public const int abc_list_pressed_holo_dark = 2131230800;
            
            public const int abc_list_pressed_holo_light = 2131230801;
            
            public const int abc_list_selector_background_transition_holo_dark = 2131230802;
            
            public const int abc_list_selector_background_transition_holo_light = 2131230803;
            
            public const int abc_list_selector_disabled_holo_dark = 2131230804;
            
            public const int abc_list_selector_disabled_holo_light = 2131230805;
            
            public const int abc_list_selector_holo_dark = 2131230806;
            
            public const int abc_list_selector_holo_light = 2131230807;
            
            public const int abc_menu_hardkey_panel_mtrl_mult = 2131230808;
            
            public const int abc_popup_background_mtrl_mult = 2131230809;
            
            public const int abc_ratingbar_indicator_material = 2131230810;
            
            public const int abc_ratingbar_material = 2131230811;
            
            public const int abc_ratingbar_small_material = 2131230812;
            
            public const int abc_scrubber_control_off_mtrl_alpha = 2131230813;
            
            public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131230814;
            
            public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131230815;
            
            public const int abc_scrubber_primary_mtrl_alpha = 2131230816;
            
            public const int abc_scrubber_track_mtrl_alpha = 2131230817;
            
            public const int abc_seekbar_thumb_material = 2131230818;
            
            public const int abc_seekbar_tick_mark_material = 2131230819;
            
            public const int abc_seekbar_track_material = 2131230820;
            
            public const int abc_spinner_mtrl_am_alpha = 2131230821;
            
            public const int abc_spinner_textfield_background_material = 2131230822;
            
            public const int abc_star_black_48dp = 2131230823;
            
            public const int abc_star_half_black_48dp = 2131230824;
            
            public const int abc_switch_thumb_material = 2131230825;
            
            public const int abc_switch_track_mtrl_alpha = 2131230826;
            
            public const int abc_tab_indicator_material = 2131230827;
            
            public const int abc_tab_indicator_mtrl_alpha = 2131230828;
            
            public const int abc_textfield_activated_mtrl_alpha = 2131230833;
            
            public const int abc_textfield_default_mtrl_alpha = 2131230834;
            
            public const int abc_textfield_search_activated_mtrl_alpha = 2131230835;
            
            public const int abc_textfield_search_default_mtrl_alpha = 2131230836;
            
            public const int abc_textfield_search_material = 2131230837;
            
            public const int abc_text_cursor_material = 2131230829;
            
            public const int abc_text_select_handle_left_mtrl = 2131230830;
            
            public const int abc_text_select_handle_middle_mtrl = 2131230831;
            
            public const int abc_text_select_handle_right_mtrl = 2131230832;
            
            public const int abc_vector_test = 2131230838;
            
            public const int account_circle = 2131230839;
            
            public const int ActionGlyph_Close = 2131230840;
            
            public const int ActionGlyph_Navigate = 2131230841;
            
            public const int activation_to_email = 2131230842;
            
            public const int activation_to_phone = 2131230843;
            
            public const int add_payment_method = 2131230845;
            
            public const int ad_flag = 2131230844;
            
            public const int ae_flag = 2131230846;
            
            public const int af_flag = 2131230847;
            
            public const int ag_flag = 2131230848;
            
            public const int ai_flag = 2131230849;
            
            public const int alert_dialog_background = 2131230851;
            
            public const int alert_icon = 2131230852;
            
            public const int al_flag = 2131230850;
            
            public const int amu_bubble_mask = 2131230854;
            
            public const int amu_bubble_shadow = 2131230855;
            
            public const int am_flag = 2131230853;
            
            public const int an_flag = 2131230856;
            
            public const int ao_flag = 2131230857;
            
            public const int apples = 2131230860;
            
            public const int app_attrition = 2131230858;
            
            public const int app_feedback_menu = 2131230859;
            
            public const int ar_flag = 2131230861;
            
            public const int as_flag = 2131230862;
            
            public const int at_flag = 2131230863;
            
            public const int autofill_inline_suggestion_chip_background = 2131230865;
            
            public const int au_flag = 2131230864;
            
            public const int avd_hide_password = 2131230866;
            
            public const int avd_show_password = 2131230867;
            
            public const int aw_flag = 2131230868;
            
            public const int ax_flag = 2131230869;
            
            public const int az_flag = 2131230870;
            
            public const int BackIconPadded = 2131230872;
            
            public const int bank_icon = 2131230873;
            
            public const int ba_flag = 2131230871;
            
            public const int bb_flag = 2131230874;
            
            public const int bd_flag = 2131230875;
            
            public const int be_flag = 2131230876;
            
            public const int bf_flag = 2131230877;
            
            public const int bg_flag = 2131230878;
            
            public const int bh_flag = 2131230879;
            
            public const int bi_flag = 2131230880;
            
            public const int bj_flag = 2131230881;
            
            public const int blue_arrow = 2131230882;
            
            public const int bm_flag = 2131230883;
            
            public const int bn_flag = 2131230884;
            
            public const int bordered_banner_background = 2131230887;
            
            public const int border_drawable = 2131230886;
            
            public const int bo_flag = 2131230885;
            
            public const int br_flag = 2131230888;
            
            public const int bs_flag = 2131230889;
            
            public const int btn_checkbox_checked_mtrl = 2131230891;
            
            public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131230892;
            
            public const int btn_checkbox_unchecked_mtrl = 2131230893;
            
            public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131230894;
            
            public const int btn_radio_off_mtrl = 2131230895;
            
            public const int btn_radio_off_to_on_mtrl_animation = 2131230896;
            
            public const int btn_radio_on_mtrl = 2131230897;
            
            public const int btn_radio_on_to_off_mtrl_animation = 2131230898;
            
            public const int bt_flag = 2131230890;
            
            public const int bravavelTouchMenuBackground = 2131230899;
            
            public const int ButtonBlueSolid = 2131230900;
            
            public const int ButtonTextColor = 2131230901;
            
            public const int ButtonTextColorWhite = 2131230902;
            
            public const int bv_flag = 2131230903;
            
            public const int bw_flag = 2131230904;
            
            public const int by_flag = 2131230905;
            
            public const int bz_flag = 2131230906;
            
            public const int card_circle = 2131230908;
            
            public const int card_ripple_effect = 2131230909;
            
            public const int catalonia_flag = 2131230910;
            
            public const int ca_flag = 2131230907;
            
            public const int cc_flag = 2131230911;
            
            public const int cd_flag = 2131230912;
            
            public const int cf_flag = 2131230913;
            
            public const int cg_flag = 2131230914;
            
            public const int CheckBoxTextColor = 2131230916;
            
            public const int choose_login = 2131230917;
            
            public const int ch_flag = 2131230915;
            
            public const int circle_blue = 2131230919;
            
            public const int ci_flag = 2131230918;
            
            public const int ck_flag = 2131230920;
            
            public const int claims = 2131230924;
            
            public const int claim_benefit_statement = 2131230922;
            
            public const int claim_treatment_items_icon = 2131230923;
            
            public const int cl_flag = 2131230921;
            
            public const int cm_flag = 2131230925;
            
            public const int cn_flag = 2131230926;
            
            public const int coffee_bench = 2131230928;
            
            public const int common_full_open_on_phone = 2131230929;
            
            public const int common_google_signin_btn_icon_dark = 2131230930;
            
            public const int common_google_signin_btn_icon_dark_focused = 2131230931;
            
            public const int common_google_signin_btn_icon_dark_normal = 2131230932;
            
            public const int common_google_signin_btn_icon_dark_normal_background = 2131230933;
            
            public const int common_google_signin_btn_icon_disabled = 2131230934;
            
            public const int common_google_signin_btn_icon_light = 2131230935;
            
            public const int common_google_signin_btn_icon_light_focused = 2131230936;
            
            public const int common_google_signin_btn_icon_light_normal = 2131230937;
            
            public const int common_google_signin_btn_icon_light_normal_background = 2131230938;
            
            public const int common_google_signin_btn_text_dark = 2131230939;
            
            public const int common_google_signin_btn_text_dark_focused = 2131230940;
            
            public const int common_google_signin_btn_text_dark_normal = 2131230941;
            
            public const int common_google_signin_btn_text_dark_normal_background = 2131230942;
            
            public const int common_google_signin_btn_text_disabled = 2131230943;
            
            public const int common_google_signin_btn_text_light = 2131230944;
            
            public const int common_google_signin_btn_text_light_focused = 2131230945;
            
            public const int common_google_signin_btn_text_light_normal = 2131230946;
            
            public const int common_google_signin_btn_text_light_normal_background = 2131230947;
            
            public const int contactItemBackground = 2131230948;
            
            public const int conversation_background = 2131230949;
            
            public const int cornered_bordered_white_container = 2131230950;
            
            public const int CoverButton = 2131230951;
            
            public const int co_flag = 2131230927;
            
            public const int cr_flag = 2131230952;
            
            public const int cs_flag = 2131230953;
            
            public const int cu_flag = 2131230954;
            
            public const int cv_flag = 2131230955;
            
            public const int cx_flag = 2131230956;
            
            public const int cy_flag = 2131230957;
            
            public const int cz_flag = 2131230958;
            
            public const int design_fab_background = 2131230960;
            
            public const int design_ic_visibility = 2131230961;
            
            public const int design_ic_visibility_off = 2131230962;
            
            public const int design_password_eye = 2131230963;
            
            public const int design_snackbar_background = 2131230964;
            
            public const int de_flag = 2131230959;
            
            public const int DialogBackground = 2131230965;
            
            public const int digicardHelp = 2131230966;
            
            public const int digital_card_promotion = 2131230967;
            
            public const int dj_flag = 2131230968;
            
            public const int dk_flag = 2131230969;
            
            public const int dm_flag = 2131230970;
            
            public const int domestic_gp_promo_banner_domestic = 2131230972;
            
            public const int domestic_gp_promo_banner_overseas = 2131230973;
            
            public const int dotted = 2131230975;
            
            public const int dot_background = 2131230974;
            
            public const int do_flag = 2131230971;
            
            public const int drop_down_selector = 2131230976;
            
            public const int drop_down_selector_nounderline = 2131230977;
            
            public const int drop_down_selector_white = 2131230978;
            
            public const int drop_shadow = 2131230979;
            
            public const int drop_shadow_fap = 2131230980;
            
            public const int dz_flag = 2131230981;
            
            public const int ec_flag = 2131230982;
            
            public const int EditTextBackground = 2131230989;
            
            public const int EditTextColor = 2131230990;
            
            public const int EditTextColorUplifted = 2131230991;
            
            public const int edittext_textfield_activated_holo_light = 2131230984;
            
            public const int edittext_textfield_default_holo_light = 2131230985;
            
            public const int edittext_textfield_disabled_focused_holo_light = 2131230986;
            
            public const int edittext_textfield_disabled_holo_light = 2131230987;
            
            public const int edittext_textfield_focused_holo_light = 2131230988;
            
            public const int edit_text_border_background = 2131230983;
            
            public const int ee_flag = 2131230992;
            
            public const int eg_flag = 2131230993;
            
            public const int eh_flag = 2131230994;
            
            public const int empty_square = 2131230995;
            
            public const int england_flag = 2131230996;
            
            public const int er_flag = 2131230997;
            
            public const int es_flag = 2131230998;
            
            public const int et_flag = 2131230999;
            
            public const int europeanunion_flag = 2131231000;
            
            public const int exit_to_app = 2131231001;
            
            public const int extended_floating_action_button_background = 2131231002;
            
            public const int extended_floating_action_button_ripple = 2131231003;
            
            public const int extras_info_note_background = 2131231004;
            
            public const int extras_lifetime_badge_background = 2131231005;
            
            public const int extras_lifetime_limit_info_background = 2131231006;
            
            public const int extras_top_up_bonus_info_background = 2131231007;
            
            public const int face_unlock = 2131231008;
            
            public const int fam_flag = 2131231009;
            
            public const int find_provider = 2131231011;
            
            public const int fingerprint = 2131231012;
            
            public const int fingerprint_dialog_error = 2131231013;
            
            public const int fingerprint_dialog_fp_icon = 2131231014;
            
            public const int fi_flag = 2131231010;
            
            public const int fj_flag = 2131231015;
            
            public const int fk_flag = 2131231016;
            
            public const int fm_flag = 2131231017;
            
            public const int fo_flag = 2131231018;
            
            public const int fr_flag = 2131231019;
            
            public const int fullscreen_icon = 2131231020;
            
            public const int ga_flag = 2131231021;
            
            public const int gb_flag = 2131231022;
            
            public const int gd_flag = 2131231023;
            
            public const int ge_flag = 2131231024;
            
            public const int gf_flag = 2131231025;
            
            public const int gh_flag = 2131231026;
            
            public const int gi_flag = 2131231027;
            
            public const int gl_flag = 2131231028;
            
            public const int gm_flag = 2131231029;
            
            public const int gn_flag = 2131231030;
            
            public const int googleg_disabled_color_18 = 2131231031;
            
            public const int googleg_standard_color_18 = 2131231032;
            
            public const int gp_flag = 2131231033;
            
            public const int gq_flag = 2131231034;
            
            public const int GrayBorderedContainer = 2131231037;
            
            public const int gray_bordered_white_container = 2131231036;
            
            public const int gr_flag = 2131231035;
            
            public const int gs_flag = 2131231038;
            
            public const int gt_flag = 2131231039;
            
            public const int gu_flag = 2131231040;
            
            public const int gw_flag = 2131231041;
            
            public const int gy_flag = 2131231042;
            
            public const int health_insurance = 2131231043;
            
            public const int heart_beat = 2131231044;
            
            public const int hicapsTap = 2131231045;
            
            public const int hint_border = 2131231046;
            
            public const int hk_flag = 2131231047;
            
            public const int hm_flag = 2131231048;
            
            public const int hn_flag = 2131231049;
            
            public const int hr_flag = 2131231050;
            
            public const int ht_flag = 2131231051;
            
            public const int hu_flag = 2131231052;
            
            public const int icon_alert = 2131231187;
            
            public const int icon_card = 2131231188;
            
            public const int icon_claims = 2131231189;
            
            public const int icon_contact = 2131231190;
            
            public const int icon_extras = 2131231191;
            
            public const int icon_findprovider = 2131231192;
            
            public const int icon_info = 2131231193;
            
            public const int icon_info_uplift = 2131231194;
            
            public const int icon_message = 2131231195;
            
            public const int icon_payment = 2131231196;
            
            public const int ic_account = 2131231053;
            
            public const int ic_action_cancel = 2131231054;
            
            public const int ic_add = 2131231055;
            
            public const int ic_alert = 2131231056;
            
            public const int ic_alertRed = 2131231060;
            
            public const int ic_alert_error = 2131231057;
            
            public const int ic_alert_transparent = 2131231058;
            
            public const int ic_alert_white = 2131231059;
            
            public const int ic_amex = 2131231061;
            
            public const int ic_arrow_back_black_24 = 2131231062;
            
            public const int ic_attach = 2131231063;
            
            public const int ic_back = 2131231064;
            
            public const int ic_backspace = 2131231066;
            
            public const int ic_back_white = 2131231065;
            
            public const int ic_bin = 2131231067;
            
            public const int ic_black = 2131231068;
            
            public const int ic_blua = 2131231069;
            
            public const int ic_blua_logo = 2131231070;
            
            public const int ic_bullet = 2131231071;
            
            public const int ic_call_answer = 2131231072;
            
            public const int ic_call_answer_low = 2131231073;
            
            public const int ic_call_answer_video = 2131231074;
            
            public const int ic_call_answer_video_low = 2131231075;
            
            public const int ic_call_decline = 2131231076;
            
            public const int ic_call_decline_low = 2131231077;
            
            public const int ic_camera = 2131231078;
            
            public const int ic_chat_bubble = 2131231079;
            
            public const int ic_chevron = 2131231080;
            
            public const int ic_chevron_blue = 2131231081;
            
            public const int ic_chevron_left = 2131231082;
            
            public const int ic_chevron_right = 2131231083;
            
            public const int ic_chevron_right_blue = 2131231084;
            
            public const int ic_claimitem = 2131231085;
            
            public const int ic_claims = 2131231086;
            
            public const int ic_clear = 2131231087;
            
            public const int ic_clear_black_24 = 2131231088;
            
            public const int ic_clock_black_24dp = 2131231089;
            
            public const int ic_close = 2131231090;
            
            public const int ic_close_cyan = 2131231091;
            
            public const int ic_comm_pref_tick = 2131231092;
            
            public const int ic_contact = 2131231093;
            
            public const int ic_copy = 2131231094;
            
            public const int ic_cover = 2131231095;
            
            public const int ic_coverestimates = 2131231096;
            
            public const int ic_credit_card = 2131231097;
            
            public const int ic_cross = 2131231098;
            
            public const int ic_cross_with_padding = 2131231099;
            
            public const int ic_delete = 2131231100;
            
            public const int ic_delete_account = 2131231101;
            
            public const int ic_digital_card_help = 2131231102;
            
            public const int ic_directions = 2131231103;
            
            public const int ic_doctor = 2131231104;
            
            public const int ic_domestic = 2131231105;
            
            public const int ic_done_tick = 2131231106;
            
            public const int ic_down = 2131231107;
            
            public const int ic_dropdown = 2131231108;
            
            public const int ic_edit = 2131231109;
            
            public const int ic_envelope = 2131231110;
            
            public const int ic_envelope_outline = 2131231111;
            
            public const int ic_epharma = 2131231112;
            
            public const int ic_estimates = 2131231113;
            
            public const int ic_exclamation = 2131231114;
            
            public const int ic_expand = 2131231115;
            
            public const int ic_extras = 2131231116;
            
            public const int ic_folder = 2131231117;
            
            public const int ic_gift = 2131231118;
            
            public const int ic_globe = 2131231119;
            
            public const int ic_green_tick = 2131231120;
            
            public const int ic_hicaps = 2131231121;
            
            public const int ic_image = 2131231122;
            
            public const int ic_image2 = 2131231123;
            
            public const int ic_inbox = 2131231124;
            
            public const int ic_individual_provider = 2131231125;
            
            public const int ic_info = 2131231126;
            
            public const int ic_info_white = 2131231127;
            
            public const int ic_key = 2131231128;
            
            public const int ic_keyboard_black_24dp = 2131231129;
            
            public const int ic_live_person = 2131231130;
            
            public const int ic_lock = 2131231131;
            
            public const int ic_m3_chip_check = 2131231132;
            
            public const int ic_m3_chip_checked_circle = 2131231133;
            
            public const int ic_m3_chip_close = 2131231134;
            
            public const int ic_map = 2131231135;
            
            public const int ic_marker = 2131231136;
            
            public const int ic_medical_plus_sign = 2131231137;
            
            public const int ic_medishield = 2131231138;
            
            public const int ic_member_card = 2131231139;
            
            public const int ic_mfp_marker = 2131231140;
            
            public const int ic_more_vert_black_24dp = 2131231141;
            
            public const int ic_mtrl_checked_circle = 2131231142;
            
            public const int ic_mtrl_chip_checked_black = 2131231143;
            
            public const int ic_mtrl_chip_checked_circle = 2131231144;
            
            public const int ic_mtrl_chip_close_circle = 2131231145;
            
            public const int ic_next_chevron = 2131231146;
            
            public const int ic_overflow = 2131231147;
            
            public const int ic_overflow_black = 2131231148;
            
            public const int ic_padlock = 2131231149;
            
            public const int ic_partner_marker = 2131231150;
            
            public const int ic_payment = 2131231151;
            
            public const int ic_payment_check_mark = 2131231152;
            
            public const int ic_payment_confirmation_success = 2131231153;
            
            public const int ic_paypal = 2131231154;
            
            public const int ic_pdf = 2131231155;
            
            public const int ic_pdf_white = 2131231156;
            
            public const int ic_pencil = 2131231157;
            
            public const int ic_pencil2 = 2131231158;
            
            public const int ic_pharma = 2131231159;
            
            public const int ic_phone = 2131231160;
            
            public const int ic_phone2 = 2131231161;
            
            public const int ic_phone_in_hand = 2131231162;
            
            public const int ic_phone_outline = 2131231163;
            
            public const int ic_practice = 2131231164;
            
            public const int ic_prev_chevron = 2131231165;
            
            public const int ic_provider = 2131231166;
            
            public const int ic_question = 2131231167;
            
            public const int ic_retry = 2131231168;
            
            public const int ic_search = 2131231169;
            
            public const int ic_search_black_24 = 2131231170;
            
            public const int ic_settings = 2131231171;
            
            public const int ic_settings_biometric = 2131231172;
            
            public const int ic_settings_shield = 2131231173;
            
            public const int ic_shadow = 2131231174;
            
            public const int ic_shield = 2131231175;
            
            public const int ic_step_out = 2131231176;
            
            public const int ic_success = 2131231177;
            
            public const int ic_sync_tick = 2131231178;
            
            public const int ic_thumb = 2131231179;
            
            public const int ic_tick = 2131231180;
            
            public const int ic_up = 2131231181;
            
            public const int ic_updown = 2131231182;
            
            public const int ic_wait = 2131231183;
            
            public const int ic_warning_red = 2131231184;
            
            public const int ic_warning_yellow = 2131231185;
            
            public const int ic_weblink = 2131231186;
            
            public const int id_flag = 2131231197;
            
            public const int ie_flag = 2131231198;
            
            public const int il_flag = 2131231199;
            
            public const int indicator_dot_selected = 2131231201;
            
            public const int indicator_dot_unselected = 2131231202;
            
            public const int infouplift = 2131231203;
            
            public const int InsettedDialogBackground = 2131231204;
            
            public const int in_flag = 2131231200;
            
            public const int io_flag = 2131231205;
            
            public const int iq_flag = 2131231206;
            
            public const int ir_flag = 2131231207;
            
            public const int is_flag = 2131231208;
            
            public const int it_flag = 2131231209;
            
            public const int jm_flag = 2131231210;
            
            public const int jo_flag = 2131231211;
            
            public const int jp_flag = 2131231212;
            
            public const int ke_flag = 2131231213;
            
            public const int kg_flag = 2131231214;
            
            public const int kh_flag = 2131231215;
            
            public const int ki_flag = 2131231216;
            
            public const int km_flag = 2131231217;
            
            public const int kn_flag = 2131231218;
            
            public const int kp_flag = 2131231219;
            
            public const int kr_flag = 2131231220;
            
            public const int kw_flag = 2131231221;
            
            public const int ky_flag = 2131231222;
            
            public const int kz_flag = 2131231223;
            
            public const int la_flag = 2131231224;
            
            public const int lb_flag = 2131231225;
            
            public const int lc_flag = 2131231226;
            
            public const int line_divider = 2131231228;
            
            public const int liveperson_icon = 2131231229;
            
            public const int li_flag = 2131231227;
            
            public const int lk_flag = 2131231230;
            
            public const int loading_pulse = 2131231231;
            
            public const int lock_bg = 2131231232;
            
            public const int logo = 2131231233;
            
            public const int logout_menu = 2131231235;
            
            public const int logo_vector = 2131231234;
            
            public const int lpinfra_close_btn = 2131231271;
            
            public const int lpinfra_ui_avatar_brand_bubble_shape = 2131231272;
            
            public const int lpinfra_ui_avatar_bubble_shape = 2131231273;
            
            public const int lpinfra_ui_avatar_csat_shape = 2131231274;
            
            public const int lpinfra_ui_bg_recycler_header = 2131231275;
            
            public const int lpinfra_ui_chat_bubble_end = 2131231276;
            
            public const int lpinfra_ui_chat_bubble_start = 2131231277;
            
            public const int lpinfra_ui_chat_form_bubble = 2131231278;
            
            public const int lpinfra_ui_chat_header_rect = 2131231279;
            
            public const int lpinfra_ui_chat_url_bubble_bottom_start = 2131231280;
            
            public const int lpinfra_ui_chat_url_bubble_top_start = 2131231281;
            
            public const int lpinfra_ui_chat_url_preview_bubble = 2131231282;
            
            public const int lpinfra_ui_cursor_white = 2131231283;
            
            public const int lpinfra_ui_ic_attach = 2131231284;
            
            public const int lpinfra_ui_ic_close = 2131231285;
            
            public const int lpinfra_ui_ic_mic = 2131231286;
            
            public const int lpinfra_ui_ic_recording_dot = 2131231287;
            
            public const int lpinfra_ui_ic_replay = 2131231288;
            
            public const int lpinfra_ui_ic_send_disabled = 2131231289;
            
            public const int lpinfra_ui_ic_stop = 2131231290;
            
            public const int lpinfra_ui_ic_voice_trash = 2131231291;
            
            public const int lpinfra_ui_scroll_down_indicator_shape = 2131231292;
            
            public const int lpinfra_ui_scroll_down_unread_counter_shape = 2131231293;
            
            public const int lpinfra_ui_tooltip_background = 2131231294;
            
            public const int lpinfra_ui_unread_indicator_bubble_shape = 2131231295;
            
            public const int lpmessaging_ui_attachment_menu_item_background = 2131231296;
            
            public const int lpmessaging_ui_background_color_selector = 2131231297;
            
            public const int lpmessaging_ui_chat_bubble_brand = 2131231298;
            
            public const int lpmessaging_ui_chat_form_divider = 2131231299;
            
            public const int lpmessaging_ui_consumer_bubble_background = 2131231300;
            
            public const int lpmessaging_ui_consumer_url_bubble_button_background = 2131231301;
            
            public const int lpmessaging_ui_consumer_url_bubble_rounded_buttom_background = 2131231302;
            
            public const int lpmessaging_ui_consumer_url_bubble_rounded_top_background = 2131231303;
            
            public const int lpmessaging_ui_consumer_url_bubble_top_background = 2131231304;
            
            public const int lpmessaging_ui_csat_btn_default = 2131231305;
            
            public const int lpmessaging_ui_csat_btn_selected = 2131231306;
            
            public const int lpmessaging_ui_csat_check = 2131231307;
            
            public const int lpmessaging_ui_drawable_left = 2131231308;
            
            public const int lpmessaging_ui_feedback_fragment_button_background_selector = 2131231309;
            
            public const int lpmessaging_ui_feedback_fragment_button_text_color_selector = 2131231310;
            
            public const int lpmessaging_ui_feedback_submit_button = 2131231311;
            
            public const int lpmessaging_ui_feedback_submit_button_background_selector = 2131231312;
            
            public const int lpmessaging_ui_feedback_submit_button_disabled = 2131231313;
            
            public const int lpmessaging_ui_feedback_submit_button_text_selector = 2131231314;
            
            public const int lpmessaging_ui_ic_camera = 2131231315;
            
            public const int lpmessaging_ui_ic_document = 2131231316;
            
            public const int lpmessaging_ui_ic_gallery = 2131231317;
            
            public const int lpmessaging_ui_ic_msg_error = 2131231318;
            
            public const int lpmessaging_ui_ic_msg_read = 2131231319;
            
            public const int lpmessaging_ui_ic_msg_received = 2131231320;
            
            public const int lpmessaging_ui_ic_msg_sent = 2131231321;
            
            public const int lpmessaging_ui_ic_pci_form_error = 2131231322;
            
            public const int lpmessaging_ui_ic_pci_form_form = 2131231323;
            
            public const int lpmessaging_ui_ic_pci_form_form_without_status = 2131231324;
            
            public const int lpmessaging_ui_ic_pci_form_no_access = 2131231325;
            
            public const int lpmessaging_ui_ic_pci_form_submitted = 2131231326;
            
            public const int lpmessaging_ui_ic_state_sending = 2131231327;
            
            public const int lpmessaging_ui_image_download = 2131231328;
            
            public const int lpmessaging_ui_image_error_download = 2131231329;
            
            public const int lpmessaging_ui_image_light_large = 2131231330;
            
            public const int lpmessaging_ui_image_progress_bar = 2131231331;
            
            public const int lpmessaging_ui_menu_rect = 2131231332;
            
            public const int lpmessaging_ui_menu_rect_select = 2131231333;
            
            public const int lpmessaging_ui_scroll_down_arrow = 2131231334;
            
            public const int lpmessaging_ui_secure_form_progress_bar = 2131231335;
            
            public const int lpmessaging_ui_star_empty = 2131231336;
            
            public const int lpmessaging_ui_star_full = 2131231337;
            
            public const int lpmessaging_ui_voice_download = 2131231338;
            
            public const int lpmessaging_ui_voice_progress_bar = 2131231339;
            
            public const int lp_action_mode_close_button = 2131231236;
            
            public const int lp_datepicker_arrow = 2131231237;
            
            public const int lp_datepicker_arrow_down = 2131231238;
            
            public const int lp_datepicker_button_bg = 2131231239;
            
            public const int lp_datepicker_close_button = 2131231240;
            
            public const int lp_docx_thumbnail = 2131231241;
            
            public const int lp_load_more_progress_bar_image = 2131231242;
            
            public const int lp_menu_item_textcolor_selector = 2131231243;
            
            public const int lp_messaging_dummy_file_thumbnal = 2131231244;
            
            public const int lp_messaging_ui_brand_logo = 2131231245;
            
            public const int lp_messaging_ui_icon_image_broken = 2131231253;
            
            public const int lp_messaging_ui_ic_agent_avatar = 2131231246;
            
            public const int lp_messaging_ui_ic_agent_typing_frame_00 = 2131231247;
            
            public const int lp_messaging_ui_ic_agent_typing_frame_01 = 2131231248;
            
            public const int lp_messaging_ui_ic_agent_typing_frame_02 = 2131231249;
            
            public const int lp_messaging_ui_ic_agent_typing_frame_03 = 2131231250;
            
            public const int lp_messaging_ui_ic_voice_pause = 2131231251;
            
            public const int lp_messaging_ui_ic_voice_play = 2131231252;
            
            public const int lp_messaging_ui_sc_quick_reply_button_background = 2131231254;
            
            public const int lp_messaging_ui_typing_animation_frames = 2131231255;
            
            public const int lp_pdf_thumbnail = 2131231256;
            
            public const int lp_pptx_thumbnail = 2131231257;
            
            public const int lp_progress_bar_image = 2131231258;
            
            public const int lp_range_bg = 2131231259;
            
            public const int lp_range_bg_left = 2131231260;
            
            public const int lp_range_bg_right = 2131231261;
            
            public const int lp_selected_date_bg = 2131231262;
            
            public const int lp_structured_content_button = 2131231263;
            
            public const int lp_video_call_image_icon = 2131231264;
            
            public const int lp_voice_call_image_icon = 2131231265;
            
            public const int lp_voice_video_accept_call_button_image = 2131231266;
            
            public const int lp_voice_video_decline_call_button_image = 2131231267;
            
            public const int lp_voice_video_end_call_button_image = 2131231268;
            
            public const int lp_voice_video_join_call_button_image = 2131231269;
            
            public const int lp_xlsx_thumbnail = 2131231270;
            
            public const int lr_flag = 2131231340;
            
            public const int ls_flag = 2131231341;
            
            public const int lt_flag = 2131231342;
            
            public const int lu_flag = 2131231343;
            
            public const int lv_flag = 2131231344;
            
            public const int ly_flag = 2131231345;
            
            public const int m3_appbar_background = 2131231346;
            
            public const int m3_avd_hide_password = 2131231347;
            
            public const int m3_avd_show_password = 2131231348;
            
            public const int m3_password_eye = 2131231349;
            
            public const int m3_popupmenu_background_overlay = 2131231350;
            
            public const int m3_radiobutton_ripple = 2131231351;
            
            public const int m3_selection_control_ripple = 2131231352;
            
            public const int m3_tabs_background = 2131231353;
            
            public const int m3_tabs_line_indicator = 2131231354;
            
            public const int m3_tabs_rounded_line_indicator = 2131231355;
            
            public const int m3_tabs_transparent_background = 2131231356;
            
            public const int manage_direct_debit = 2131231358;
            
            public const int mastercard = 2131231359;
            
            public const int material_cardview_checked_selector = 2131231360;
            
            public const int material_cursor_drawable = 2131231361;
            
            public const int material_ic_calendar_black_24dp = 2131231362;
            
            public const int material_ic_clear_black_24dp = 2131231363;
            
            public const int material_ic_edit_black_24dp = 2131231364;
            
            public const int material_ic_keyboard_arrow_left_black_24dp = 2131231365;
            
            public const int material_ic_keyboard_arrow_next_black_24dp = 2131231366;
            
            public const int material_ic_keyboard_arrow_previous_black_24dp = 2131231367;
            
            public const int material_ic_keyboard_arrow_right_black_24dp = 2131231368;
            
            public const int material_ic_menu_arrow_down_black_24dp = 2131231369;
            
            public const int material_ic_menu_arrow_up_black_24dp = 2131231370;
            
            public const int material_selector_background = 2131231371;
            
            public const int material_selector_text = 2131231372;
            
            public const int ma_flag = 2131231357;
            
            public const int mc_flag = 2131231373;
            
            public const int md_ambient_shadow_z10_x2 = 2131231374;
            
            public const int md_ambient_shadow_z11_x2 = 2131231375;
            
            public const int md_ambient_shadow_z12_x2 = 2131231376;
            
            public const int md_ambient_shadow_z13_x2 = 2131231377;
            
            public const int md_ambient_shadow_z14_x2 = 2131231378;
            
            public const int md_ambient_shadow_z15_x2 = 2131231379;
            
            public const int md_ambient_shadow_z16_x2 = 2131231380;
            
            public const int md_ambient_shadow_z17_x2 = 2131231381;
            
            public const int md_ambient_shadow_z18_x2 = 2131231382;
            
            public const int md_ambient_shadow_z1_x2 = 2131231383;
            
            public const int md_ambient_shadow_z2_x2 = 2131231384;
            
            public const int md_ambient_shadow_z3_x2 = 2131231385;
            
            public const int md_ambient_shadow_z4_x2 = 2131231386;
            
            public const int md_ambient_shadow_z5_x2 = 2131231387;
            
            public const int md_ambient_shadow_z6_x2 = 2131231388;
            
            public const int md_ambient_shadow_z7_x2 = 2131231389;
            
            public const int md_ambient_shadow_z8_x2 = 2131231390;
            
            public const int md_ambient_shadow_z9_x2 = 2131231391;
            
            public const int md_close_banner = 2131231392;
            
            public const int md_dark_logo_power_by = 2131231393;
            
            public const int md_flag = 2131231394;
            
            public const int md_form_x_button = 2131231395;
            
            public const int md_logo_power_by = 2131231396;
            
            public const int md_place_dark_holder_image = 2131231397;
            
            public const int md_place_holder_image = 2131231398;
            
            public const int md_spot_shadow_z10_x2 = 2131231399;
            
            public const int md_spot_shadow_z11_x2 = 2131231400;
            
            public const int md_spot_shadow_z12_x2 = 2131231401;
            
            public const int md_spot_shadow_z13_x2 = 2131231402;
            
            public const int md_spot_shadow_z14_x2 = 2131231403;
            
            public const int md_spot_shadow_z15_x2 = 2131231404;
            
            public const int md_spot_shadow_z16_x2 = 2131231405;
            
            public const int md_spot_shadow_z17_x2 = 2131231406;
            
            public const int md_spot_shadow_z18_x2 = 2131231407;
            
            public const int md_spot_shadow_z1_x2 = 2131231408;
            
            public const int md_spot_shadow_z2_x2 = 2131231409;
            
            public const int md_spot_shadow_z3_x2 = 2131231410;
            
            public const int md_spot_shadow_z4_x2 = 2131231411;
            
            public const int md_spot_shadow_z5_x2 = 2131231412;
            
            public const int md_spot_shadow_z6_x2 = 2131231413;
            
            public const int md_spot_shadow_z7_x2 = 2131231414;
            
            public const int md_spot_shadow_z8_x2 = 2131231415;
            
            public const int md_spot_shadow_z9_x2 = 2131231416;
            
            public const int obvetra_bottom_shadow = 2131231418;
            
            public const int obvetra_top_shadow = 2131231419;
            
            public const int medicare_benefit_statement = 2131231420;
            
            public const int membership_number = 2131231421;
            
            public const int menu_popup_background = 2131231422;
            
            public const int menu_pressed_background = 2131231423;
            
            public const int menu_selectable_background = 2131231424;
            
            public const int me_flag = 2131231417;
            
            public const int mg_flag = 2131231425;
            
            public const int mh_flag = 2131231426;
            
            public const int mk_flag = 2131231427;
            
            public const int ml_flag = 2131231428;
            
            public const int mm_flag = 2131231429;
            
            public const int mn_flag = 2131231430;
            
            public const int moreicon = 2131231432;
            
            public const int mo_flag = 2131231431;
            
            public const int mp_flag = 2131231433;
            
            public const int mq_flag = 2131231434;
            
            public const int mr_flag = 2131231435;
            
            public const int ms_flag = 2131231436;
            
            public const int mtrl_bottomsheet_drag_handle = 2131231438;
            
            public const int mtrl_checkbox_button = 2131231439;
            
            public const int mtrl_checkbox_button_checked_unchecked = 2131231440;
            
            public const int mtrl_checkbox_button_icon = 2131231441;
            
            public const int mtrl_checkbox_button_icon_checked_indeterminate = 2131231442;
            
            public const int mtrl_checkbox_button_icon_checked_unchecked = 2131231443;
            
            public const int mtrl_checkbox_button_icon_indeterminate_checked = 2131231444;
            
            public const int mtrl_checkbox_button_icon_indeterminate_unchecked = 2131231445;
            
            public const int mtrl_checkbox_button_icon_unchecked_checked = 2131231446;
            
            public const int mtrl_checkbox_button_icon_unchecked_indeterminate = 2131231447;
            
            public const int mtrl_checkbox_button_unchecked_checked = 2131231448;
            
            public const int mtrl_dialog_background = 2131231449;
            
            public const int mtrl_dropdown_arrow = 2131231450;
            
            public const int mtrl_ic_arrow_drop_down = 2131231451;
            
            public const int mtrl_ic_arrow_drop_up = 2131231452;
            
            public const int mtrl_ic_cancel = 2131231453;
            
            public const int mtrl_ic_checkbox_checked = 2131231455;
            
            public const int mtrl_ic_checkbox_unchecked = 2131231456;
            
            public const int mtrl_ic_check_mark = 2131231454;
            
            public const int mtrl_ic_error = 2131231457;
            
            public const int mtrl_ic_indeterminate = 2131231458;
            
            public const int mtrl_navigation_bar_item_background = 2131231459;
            
            public const int mtrl_popupmenu_background = 2131231460;
            
            public const int mtrl_popupmenu_background_overlay = 2131231461;
            
            public const int mtrl_switch_thumb = 2131231462;
            
            public const int mtrl_switch_thumb_checked = 2131231463;
            
            public const int mtrl_switch_thumb_checked_pressed = 2131231464;
            
            public const int mtrl_switch_thumb_checked_unchecked = 2131231465;
            
            public const int mtrl_switch_thumb_pressed = 2131231466;
            
            public const int mtrl_switch_thumb_pressed_checked = 2131231467;
            
            public const int mtrl_switch_thumb_pressed_unchecked = 2131231468;
            
            public const int mtrl_switch_thumb_unchecked = 2131231469;
            
            public const int mtrl_switch_thumb_unchecked_checked = 2131231470;
            
            public const int mtrl_switch_thumb_unchecked_pressed = 2131231471;
            
            public const int mtrl_switch_track = 2131231472;
            
            public const int mtrl_switch_track_decoration = 2131231473;
            
            public const int mtrl_tabs_default_indicator = 2131231474;
            
            public const int mt_flag = 2131231437;
            
            public const int mu_flag = 2131231475;
            
            public const int mv_flag = 2131231476;
            
            public const int mw_flag = 2131231477;
            
            public const int mx_flag = 2131231478;
            
            public const int mybupa_welcome = 2131231480;
            
            public const int my_flag = 2131231479;
            
            public const int mz_flag = 2131231481;
            
            public const int navigation_empty_icon = 2131231483;
            
            public const int na_flag = 2131231482;
            
            public const int nc_flag = 2131231484;
            
            public const int ne_flag = 2131231485;
            
            public const int nfctap_done = 2131231487;
            
            public const int nf_flag = 2131231486;
            
            public const int ng_flag = 2131231488;
            
            public const int ni_flag = 2131231489;
            
            public const int nl_flag = 2131231490;
            
            public const int notDoneDrawable = 2131231492;
            
            public const int notification = 2131231493;
            
            public const int notification_action_background = 2131231494;
            
            public const int notification_bg = 2131231495;
            
            public const int notification_bg_low = 2131231496;
            
            public const int notification_bg_low_normal = 2131231497;
            
            public const int notification_bg_low_pressed = 2131231498;
            
            public const int notification_bg_normal = 2131231499;
            
            public const int notification_bg_normal_pressed = 2131231500;
            
            public const int notification_icon_background = 2131231501;
            
            public const int notification_template_icon_bg = 2131231502;
            
            public const int notification_template_icon_low_bg = 2131231503;
            
            public const int notification_tile_bg = 2131231504;
            
            public const int notify_panel_notification_icon_bg = 2131231505;
            
            public const int no_flag = 2131231491;
            
            public const int np_flag = 2131231506;
            
            public const int nr_flag = 2131231507;
            
            public const int nu_flag = 2131231508;
            
            public const int nz_flag = 2131231509;
            
            public const int om_flag = 2131231510;
            
            public const int onboarding_claims = 2131231513;
            
            public const int onboarding_digitalcard = 2131231514;
            
            public const int onboarding_extras = 2131231515;
            
            public const int onboarding_messaging = 2131231516;
            
            public const int onboarding_security = 2131231517;
            
            public const int onboarding_wave_back = 2131231518;
            
            public const int onboard_circle = 2131231511;
            
            public const int onboard_digitalcard = 2131231512;
            
            public const int one_off_payment = 2131231519;
            
            public const int padlock = 2131231521;
            
            public const int payment_option_folder_image = 2131231522;
            
            public const int pa_flag = 2131231520;
            
            public const int pdf = 2131231523;
            
            public const int pdf_icon = 2131231524;
            
            public const int people_on_cubes = 2131231526;
            
            public const int pe_flag = 2131231525;
            
            public const int pf_flag = 2131231527;
            
            public const int pg_flag = 2131231528;
            
            public const int ph_flag = 2131231529;
            
            public const int pin_button = 2131231530;
            
            public const int pin_button_disabled = 2131231531;
            
            public const int pin_button_enabled = 2131231532;
            
            public const int pin_button_focused = 2131231533;
            
            public const int pin_button_pressed = 2131231534;
            
            public const int pin_circle = 2131231535;
            
            public const int pk_flag = 2131231536;
            
            public const int pl_flag = 2131231537;
            
            public const int pm_flag = 2131231538;
            
            public const int pn_flag = 2131231539;
            
            public const int policy_copy = 2131231540;
            
            public const int pressed_more_menu = 2131231542;
            
            public const int primary_button_background = 2131231543;
            
            public const int pr_flag = 2131231541;
            
            public const int ps_flag = 2131231544;
            
            public const int pt_flag = 2131231545;
            
            public const int pulse = 2131231546;
            
            public const int pw_flag = 2131231547;
            
            public const int py_flag = 2131231548;
            
            public const int qa_flag = 2131231549;
            
            public const int RadioButtonDrawable = 2131231561;
            
            public const int RadioButtonTextColor = 2131231562;
            
            public const int radio_button_filled_selected = 2131231550;
            
            public const int radio_button_filled_selector = 2131231551;
            
            public const int radio_button_filled_text_color = 2131231552;
            
            public const int radio_button_filled_unselected = 2131231553;
            
            public const int radio_button_pill_filled_selected = 2131231554;
            
            public const int radio_button_pill_filled_selector = 2131231555;
            
            public const int radio_button_pill_filled_unselected = 2131231556;
            
            public const int radio_checked = 2131231557;
            
            public const int radio_disabled = 2131231558;
            
            public const int radio_drawable_selector = 2131231559;
            
            public const int radio_unchecked = 2131231560;
            
            public const int remaining_legend_oval = 2131231564;
            
            public const int re_flag = 2131231563;
            
            public const int ripple = 2131231565;
            
            public const int ripple_blue_button_background = 2131231566;
            
            public const int ripple_row_white_background = 2131231567;
            
            public const int ripple_row_white_background_gray_border = 2131231568;
            
            public const int RoundedDialogBackground = 2131231574;
            
            public const int rounded_blue_button_background = 2131231570;
            
            public const int rounded_button_background = 2131231571;
            
            public const int rounded_corners_background = 2131231572;
            
            public const int rounded_frame_background = 2131231573;
            
            public const int ro_flag = 2131231569;
            
            public const int rs_flag = 2131231575;
            
            public const int ru_flag = 2131231576;
            
            public const int rw_flag = 2131231577;
            
            public const int sa_flag = 2131231578;
            
            public const int sb_flag = 2131231579;
            
            public const int scotland_flag = 2131231581;
            
            public const int sc_flag = 2131231580;
            
            public const int sd_flag = 2131231582;
            
            public const int secondary_button_background = 2131231584;
            
            public const int secondary_button_background_no_border = 2131231585;
            
            public const int settingsdigicard = 2131231587;
            
            public const int setting_menu = 2131231586;
            
            public const int se_flag = 2131231583;
            
            public const int sg_flag = 2131231588;
            
            public const int shadow = 2131231590;
            
            public const int share = 2131231591;
            
            public const int shareuplift = 2131231592;
            
            public const int shield = 2131231593;
            
            public const int sh_flag = 2131231589;
            
            public const int si_flag = 2131231594;
            
            public const int sj_flag = 2131231595;
            
            public const int sk_flag = 2131231596;
            
            public const int sl_flag = 2131231597;
            
            public const int sm_flag = 2131231598;
            
            public const int sn_flag = 2131231599;
            
            public const int so_flag = 2131231600;
            
            public const int spinner_background = 2131231601;
            
            public const int spinner_default_holo_light = 2131231602;
            
            public const int spinner_default_holo_light_nounderline = 2131231603;
            
            public const int splash_logo = 2131231604;
            
            public const int splash_screen = 2131231605;
            
            public const int sr_flag = 2131231606;
            
            public const int st_flag = 2131231607;
            
            public const int sv_flag = 2131231608;
            
            public const int sync_rotate = 2131231610;
            
            public const int sy_flag = 2131231609;
            
            public const int sz_flag = 2131231611;
            
            public const int tab_separator_color = 2131231612;
            
            public const int tab_shadow = 2131231613;
            
            public const int talking_phone = 2131231614;
            
            public const int tc_flag = 2131231615;
            
            public const int td_flag = 2131231616;
            
            public const int test_level_drawable = 2131231617;
            
            public const int tf_flag = 2131231618;
            
            public const int tg_flag = 2131231619;
            
            public const int thumbprint = 2131231621;
            
            public const int thumbup = 2131231622;
            
            public const int th_flag = 2131231620;
            
            public const int tj_flag = 2131231623;
            
            public const int tk_flag = 2131231624;
            
            public const int tl_flag = 2131231625;
            
            public const int tm_flag = 2131231626;
            
            public const int tn_flag = 2131231627;
            
            public const int tooltip_arrow_down = 2131231629;
            
            public const int tooltip_arrow_down_left = 2131231630;
            
            public const int tooltip_arrow_down_right = 2131231631;
            
            public const int tooltip_arrow_left = 2131231632;
            
            public const int tooltip_arrow_right = 2131231633;
            
            public const int tooltip_arrow_up = 2131231634;
            
            public const int tooltip_arrow_up_left = 2131231635;
            
            public const int tooltip_arrow_up_right = 2131231636;
            
            public const int tooltip_frame_dark = 2131231637;
            
            public const int tooltip_frame_light = 2131231638;
            
            public const int tooltip_no_arrow = 2131231639;
            
            public const int to_flag = 2131231628;
            
            public const int tr_flag = 2131231640;
            
            public const int tt_flag = 2131231641;
            
            public const int tv_flag = 2131231642;
            
            public const int tw_flag = 2131231643;
            
            public const int tz_flag = 2131231644;
            
            public const int ua_flag = 2131231645;
            
            public const int ug_flag = 2131231646;
            
            public const int um_flag = 2131231647;
            
            public const int uplifted_gray_bordered_white_container = 2131231648;
            
            public const int usage = 2131231650;
            
            public const int us_flag = 2131231649;
            
            public const int uy_flag = 2131231651;
            
            public const int uz_flag = 2131231652;
            
            public const int va_flag = 2131231653;
            
            public const int vc_flag = 2131231654;
            
            public const int vertical_border_line = 2131231656;
            
            public const int ve_flag = 2131231655;
            
            public const int vg_flag = 2131231657;
            
            public const int visa = 2131231659;
            
            public const int vi_flag = 2131231658;
            
            public const int vn_flag = 2131231660;
            
            public const int vu_flag = 2131231661;
            
            public const int waiting_period_legend_oval = 2131231662;
            
            public const int wales_flag = 2131231663;
            
            public const int wallet = 2131231664;
            
            public const int wf_flag = 2131231665;
            
            public const int ws_flag = 2131231666;
            
            public const int ye_flag = 2131231667;
            
            public const int yt_flag = 2131231668;
            
            public const int za_flag = 2131231669;
            
            public const int zig = 2131231670;
            
            public const int zigzag = 2131231671;
            
            public const int zm_flag = 2131231672;
            
            public const int zoomable_image_view_border = 2131231673;
            
            public const int zw_flag = 2131231674;
        }
    }
}
