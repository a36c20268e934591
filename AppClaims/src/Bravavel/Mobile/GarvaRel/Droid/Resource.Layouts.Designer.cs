#pragma warning disable 1591

namespace Bravavel.Mobile.GarvaRel.Droid {
	
	
	/// <summary>
	/// Gets the id, string, color, dimension, drawable, layout, animation, attribute, boolean, array resources.
	/// </summary>
	public partial class Resource {
		
		public class Layout {
			
			// aapt resource value: 0x7f0b0000
			public const int abc_action_bar_title_item = 2131558400;
			
			// aapt resource value: 0x7f0b0001
			public const int abc_action_bar_up_container = 2131558401;
			
			// aapt resource value: 0x7f0b0002
			public const int abc_action_menu_item_layout = 2131558402;
			
			// aapt resource value: 0x7f0b0003
			public const int abc_action_menu_layout = 2131558403;
			
			// aapt resource value: 0x7f0b0004
			public const int abc_action_mode_bar = 2131558404;
			
			// aapt resource value: 0x7f0b0005
			public const int abc_action_mode_close_item_material = 2131558405;
			
			// aapt resource value: 0x7f0b0006
			public const int abc_activity_chooser_view = 2131558406;
			
			// aapt resource value: 0x7f0b0007
			public const int abc_activity_chooser_view_list_item = 2131558407;
			
			// aapt resource value: 0x7f0b0008
			public const int abc_alert_dialog_button_bar_material = 2131558408;
			
			// aapt resource value: 0x7f0b0009
			public const int abc_alert_dialog_material = 2131558409;
			
			// aapt resource value: 0x7f0b000a
			public const int abc_alert_dialog_title_material = 2131558410;
			
			// aapt resource value: 0x7f0b000b
			public const int abc_cascading_menu_item_layout = 2131558411;
			
			// aapt resource value: 0x7f0b000c
			public const int abc_dialog_title_material = 2131558412;
			
			// aapt resource value: 0x7f0b000d
			public const int abc_expanded_menu_layout = 2131558413;
			
			// aapt resource value: 0x7f0b000e
			public const int abc_list_menu_item_checkbox = 2131558414;
			
			// aapt resource value: 0x7f0b000f
			public const int abc_list_menu_item_icon = 2131558415;
			
			// aapt resource value: 0x7f0b0010
			public const int abc_list_menu_item_layout = 2131558416;
			
			// aapt resource value: 0x7f0b0011
			public const int abc_list_menu_item_radio = 2131558417;
			
			// aapt resource value: 0x7f0b0012
			public const int abc_popup_menu_header_item_layout = 2131558418;
			
			// aapt resource value: 0x7f0b0013
			public const int abc_popup_menu_item_layout = 2131558419;
			
			// aapt resource value: 0x7f0b0014
			public const int abc_screen_content_include = 2131558420;
			
			// aapt resource value: 0x7f0b0015
			public const int abc_screen_simple = 2131558421;
			
			// aapt resource value: 0x7f0b0016
			public const int abc_screen_simple_overlay_action_mode = 2131558422;
			
			// aapt resource value: 0x7f0b0017
			public const int abc_screen_toolbar = 2131558423;
			
			// aapt resource value: 0x7f0b0018
			public const int abc_search_dropdown_item_icons_2line = 2131558424;
			
			// aapt resource value: 0x7f0b0019
			public const int abc_search_view = 2131558425;
			
			// aapt resource value: 0x7f0b001a
			public const int abc_select_dialog_material = 2131558426;
			
			// aapt resource value: 0x7f0b001b
			public const int abc_tooltip = 2131558427;
			
			// aapt resource value: 0x7f0b001c
			public const int AccessVerificationEarlyExitLayout = 2131558428;
			
			// aapt resource value: 0x7f0b001d
			public const int AccessVerificationSuccessLayout = 2131558429;
			
			// aapt resource value: 0x7f0b001e
			public const int AccidentThirdPartyStepFragment = 2131558430;
			
			// aapt resource value: 0x7f0b001f
			public const int activity_date_picker = 2131558431;
			
			// aapt resource value: 0x7f0b0020
			public const int AddEditTreatmentButtonLayout = 2131558432;
			
			// aapt resource value: 0x7f0b0021
			public const int AddNewContactItem = 2131558433;
			
			// aapt resource value: 0x7f0b0022
			public const int AddTreatmentItemsLayout = 2131558434;
			
			// aapt resource value: 0x7f0b0023
			public const int AddTreatmentLayout = 2131558435;
			
			// aapt resource value: 0x7f0b0024
			public const int amu_info_window = 2131558436;
			
			// aapt resource value: 0x7f0b0025
			public const int amu_text_bubble = 2131558437;
			
			// aapt resource value: 0x7f0b0026
			public const int amu_webview = 2131558438;
			
			// aapt resource value: 0x7f0b0027
			public const int AppHost = 2131558439;
			
			// aapt resource value: 0x7f0b0028
			public const int AttachFilesDialogItem = 2131558440;
			
			// aapt resource value: 0x7f0b0029
			public const int AttachFilesDialogLayout = 2131558441;
			
			// aapt resource value: 0x7f0b002a
			public const int AttachmentItem = 2131558442;
			
			// aapt resource value: 0x7f0b002b
			public const int AttachmentStepFragmentLayoutUplift = 2131558443;
			
			// aapt resource value: 0x7f0b002c
			public const int AuthErrorLayout = 2131558444;
			
			// aapt resource value: 0x7f0b002d
			public const int autofill_inline_suggestion = 2131558445;
			
			// aapt resource value: 0x7f0b002e
			public const int BankAccountTabLayout = 2131558446;
			
			// aapt resource value: 0x7f0b002f
			public const int BannerLayoutV2 = 2131558447;
			
			// aapt resource value: 0x7f0b0030
			public const int BannerView = 2131558448;
			
			// aapt resource value: 0x7f0b0031
			public const int BannerWithButtonLayout = 2131558449;
			
			// aapt resource value: 0x7f0b0032
			public const int BannerWithButtonLayoutV2 = 2131558450;
			
			// aapt resource value: 0x7f0b0033
			public const int BannerWithTitleAndButtonLayoutV2 = 2131558451;
			
			// aapt resource value: 0x7f0b0034
			public const int BiometricIdFragment = 2131558452;
			
			// aapt resource value: 0x7f0b0035
			public const int browser_actions_context_menu_page = 2131558453;
			
			// aapt resource value: 0x7f0b0036
			public const int browser_actions_context_menu_row = 2131558454;
			
			// aapt resource value: 0x7f0b0037
			public const int BravavelDropDownItem = 2131558455;
			
			// aapt resource value: 0x7f0b0038
			public const int BravavelDropDownItemBlueText = 2131558456;
			
			// aapt resource value: 0x7f0b0039
			public const int BravavelDropDownItemWhiteText = 2131558457;
			
			// aapt resource value: 0x7f0b003a
			public const int BravavelDropDownMultiTextItem = 2131558458;
			
			// aapt resource value: 0x7f0b003b
			public const int BravavelDropDownMultiTextItemUplifted = 2131558459;
			
			// aapt resource value: 0x7f0b003c
			public const int BravavelDropDownMultiTextSpinnerItem = 2131558460;
			
			// aapt resource value: 0x7f0b003d
			public const int BravavelDropDownMultiTextSpinnerItemUplifted = 2131558461;
			
			// aapt resource value: 0x7f0b003e
			public const int BravavelDropDownSpinnerItem = 2131558462;
			
			// aapt resource value: 0x7f0b003f
			public const int BravavelSpinnerItem = 2131558463;
			
			// aapt resource value: 0x7f0b0040
			public const int BravavelSpinnerItemBlue = 2131558464;
			
			// aapt resource value: 0x7f0b0041
			public const int BravavelSpinnerItemBlueText = 2131558465;
			
			// aapt resource value: 0x7f0b0042
			public const int CatchUpPaymentLayout = 2131558466;
			
			// aapt resource value: 0x7f0b0043
			public const int CatchUpPaymentLayoutUplifted = 2131558467;
			
			// aapt resource value: 0x7f0b0044
			public const int CatchupPaymentWithButtonLayout = 2131558468;
			
			// aapt resource value: 0x7f0b0045
			public const int ClaimAddItemHelperFragment = 2131558469;
			
			// aapt resource value: 0x7f0b0046
			public const int ClaimDetailsHospitalStepFragment = 2131558470;
			
			// aapt resource value: 0x7f0b0047
			public const int ClaimError = 2131558471;
			
			// aapt resource value: 0x7f0b0048
			public const int ClaimFlowLayout = 2131558472;
			
			// aapt resource value: 0x7f0b0049
			public const int ClaimHistoryFooterItem = 2131558473;
			
			// aapt resource value: 0x7f0b004a
			public const int ClaimHistoryItem = 2131558474;
			
			// aapt resource value: 0x7f0b004b
			public const int ClaimNewSelectProviderStepHeaderDescriptionLayout = 2131558475;
			
			// aapt resource value: 0x7f0b004c
			public const int ClaimNewSelectProviderStepHeaderLayout = 2131558476;
			
			// aapt resource value: 0x7f0b004d
			public const int ClaimNewSelectProviderStepLayout = 2131558477;
			
			// aapt resource value: 0x7f0b004e
			public const int ClaimPaymentDetailsStepFragment = 2131558478;
			
			// aapt resource value: 0x7f0b004f
			public const int ClaimPharmacySelectProviderStepHeaderLayout = 2131558479;
			
			// aapt resource value: 0x7f0b0050
			public const int ClaimProviderNameFragment = 2131558480;
			
			// aapt resource value: 0x7f0b0051
			public const int ClaimProviderNumberFragment = 2131558481;
			
			// aapt resource value: 0x7f0b0052
			public const int ClaimProviderSearchResults = 2131558482;
			
			// aapt resource value: 0x7f0b0053
			public const int ClaimQuestionsStepFragment = 2131558483;
			
			// aapt resource value: 0x7f0b0054
			public const int ClaimReviewStepFragment = 2131558484;
			
			// aapt resource value: 0x7f0b0055
			public const int ClaimReviewStepTreatmentLayout = 2131558485;
			
			// aapt resource value: 0x7f0b0056
			public const int ClaimServiceListItem = 2131558486;
			
			// aapt resource value: 0x7f0b0057
			public const int ClaimServiceSelection = 2131558487;
			
			// aapt resource value: 0x7f0b0058
			public const int ClaimServiceSelectionWebFragment = 2131558488;
			
			// aapt resource value: 0x7f0b0059
			public const int ClaimsHistory = 2131558489;
			
			// aapt resource value: 0x7f0b005a
			public const int ClaimsHistoryHospitalMenuItem = 2131558490;
			
			// aapt resource value: 0x7f0b005b
			public const int ClaimsHistoryMenuItem = 2131558491;
			
			// aapt resource value: 0x7f0b005c
			public const int ClaimsHistoryOshcMenuItem = 2131558492;
			
			// aapt resource value: 0x7f0b005d
			public const int ClaimsQuestionStepFragmentLayout = 2131558493;
			
			// aapt resource value: 0x7f0b005e
			public const int ClaimSubmittedAttach = 2131558494;
			
			// aapt resource value: 0x7f0b005f
			public const int ClaimSubmittedEmailFormDalog = 2131558495;
			
			// aapt resource value: 0x7f0b0060
			public const int ClaimSubmittedPaid = 2131558496;
			
			// aapt resource value: 0x7f0b0061
			public const int ClaimSubmittedPending = 2131558497;
			
			// aapt resource value: 0x7f0b0062
			public const int ClaimSubmittedPost = 2131558498;
			
			// aapt resource value: 0x7f0b0063
			public const int ClaimSubmittedProviderTreatmentLayout = 2131558499;
			
			// aapt resource value: 0x7f0b0064
			public const int ClaimSubmittedProviderTreatmentPaidLayout = 2131558500;
			
			// aapt resource value: 0x7f0b0065
			public const int ClaimSubmittedRejected = 2131558501;
			
			// aapt resource value: 0x7f0b0066
			public const int ClaimSubmittedTreatmentLayout = 2131558502;
			
			// aapt resource value: 0x7f0b0067
			public const int ClaimSubmittedTreatmentPaidLayout = 2131558503;
			
			// aapt resource value: 0x7f0b0068
			public const int ClaimSuccess = 2131558504;
			
			// aapt resource value: 0x7f0b0069
			public const int ClaimTermsConditionsStepFragment = 2131558505;
			
			// aapt resource value: 0x7f0b006a
			public const int ClaimTreatmentItemsFragment = 2131558506;
			
			// aapt resource value: 0x7f0b006b
			public const int ClaimTreatmentNoItemsLayout = 2131558507;
			
			// aapt resource value: 0x7f0b006c
			public const int ClaimTreatmentsFooter = 2131558508;
			
			// aapt resource value: 0x7f0b006d
			public const int ClaimTreatmentsHeader = 2131558509;
			
			// aapt resource value: 0x7f0b006e
			public const int ClaimTreatmentsLayout = 2131558510;
			
			// aapt resource value: 0x7f0b006f
			public const int CommPrefTopicFragment = 2131558511;
			
			// aapt resource value: 0x7f0b0070
			public const int ContactBravavelFragment = 2131558512;
			
			// aapt resource value: 0x7f0b0071
			public const int ContactDetailsBanner = 2131558513;
			
			// aapt resource value: 0x7f0b0072
			public const int ContactLayout = 2131558514;
			
			// aapt resource value: 0x7f0b0073
			public const int CountryPhoneSpinnerItem = 2131558515;
			
			// aapt resource value: 0x7f0b0074
			public const int CreditCardFragment = 2131558516;
			
			// aapt resource value: 0x7f0b0075
			public const int CreditCardTabLayout = 2131558517;
			
			// aapt resource value: 0x7f0b0076
			public const int custom_dialog = 2131558518;
			
			// aapt resource value: 0x7f0b0077
			public const int DentalClaimTreatmentItemsFragmentUplift = 2131558519;
			
			// aapt resource value: 0x7f0b0078
			public const int design_bottom_navigation_item = 2131558520;
			
			// aapt resource value: 0x7f0b0079
			public const int design_bottom_sheet_dialog = 2131558521;
			
			// aapt resource value: 0x7f0b007a
			public const int design_layout_snackbar = 2131558522;
			
			// aapt resource value: 0x7f0b007b
			public const int design_layout_snackbar_include = 2131558523;
			
			// aapt resource value: 0x7f0b007c
			public const int design_layout_tab_icon = 2131558524;
			
			// aapt resource value: 0x7f0b007d
			public const int design_layout_tab_text = 2131558525;
			
			// aapt resource value: 0x7f0b007e
			public const int design_menu_item_action_area = 2131558526;
			
			// aapt resource value: 0x7f0b007f
			public const int design_navigation_item = 2131558527;
			
			// aapt resource value: 0x7f0b0080
			public const int design_navigation_item_header = 2131558528;
			
			// aapt resource value: 0x7f0b0081
			public const int design_navigation_item_separator = 2131558529;
			
			// aapt resource value: 0x7f0b0082
			public const int design_navigation_item_subheader = 2131558530;
			
			// aapt resource value: 0x7f0b0083
			public const int design_navigation_menu = 2131558531;
			
			// aapt resource value: 0x7f0b0084
			public const int design_navigation_menu_item = 2131558532;
			
			// aapt resource value: 0x7f0b0085
			public const int design_text_input_end_icon = 2131558533;
			
			// aapt resource value: 0x7f0b0086
			public const int design_text_input_start_icon = 2131558534;
			
			// aapt resource value: 0x7f0b0087
			public const int DeviceDetailsDataRow = 2131558535;
			
			// aapt resource value: 0x7f0b0088
			public const int DeviceDetailsFragment = 2131558536;
			
			// aapt resource value: 0x7f0b0089
			public const int DigitalCardAndNumberLayout = 2131558537;
			
			// aapt resource value: 0x7f0b008a
			public const int DigitalCardHelpLayout = 2131558538;
			
			// aapt resource value: 0x7f0b008b
			public const int DigitalCardLayout = 2131558539;
			
			// aapt resource value: 0x7f0b008c
			public const int DigitalCardMenuItem = 2131558540;
			
			// aapt resource value: 0x7f0b008d
			public const int DigitalCardPreferenceLayout = 2131558541;
			
			// aapt resource value: 0x7f0b008e
			public const int DirectDebitLayout = 2131558542;
			
			// aapt resource value: 0x7f0b008f
			public const int DomesticGpMenuItem = 2131558543;
			
			// aapt resource value: 0x7f0b0090
			public const int DomesticGpPromoLayout = 2131558544;
			
			// aapt resource value: 0x7f0b0091
			public const int EditableClaimTreatmentItemLayout = 2131558545;
			
			// aapt resource value: 0x7f0b0092
			public const int EmailDialogFragment = 2131558546;
			
			// aapt resource value: 0x7f0b0093
			public const int EPharmaC2UMenuItem = 2131558547;
			
			// aapt resource value: 0x7f0b0094
			public const int EssentialCommunicationItem = 2131558548;
			
			// aapt resource value: 0x7f0b0095
			public const int ExpandableWebViewZoomableImage = 2131558549;
			
			// aapt resource value: 0x7f0b0096
			public const int ExtrasCellORSeparator = 2131558550;
			
			// aapt resource value: 0x7f0b0097
			public const int ExtrasCellSeparator = 2131558551;
			
			// aapt resource value: 0x7f0b0098
			public const int ExtrasIntermediateActivityLayout = 2131558552;
			
			// aapt resource value: 0x7f0b0099
			public const int ExtrasLeafActivityLayout = 2131558553;
			
			// aapt resource value: 0x7f0b009a
			public const int ExtrasMenuItem = 2131558554;
			
			// aapt resource value: 0x7f0b009b
			public const int ExtrasOverviewListItem = 2131558555;
			
			// aapt resource value: 0x7f0b009c
			public const int ExtrasReformsMessageItem = 2131558556;
			
			// aapt resource value: 0x7f0b009d
			public const int ExtrasRootActivityLayout = 2131558557;
			
			// aapt resource value: 0x7f0b009e
			public const int ExtrasTitleView = 2131558558;
			
			// aapt resource value: 0x7f0b009f
			public const int FeedbackFragment = 2131558559;
			
			// aapt resource value: 0x7f0b00a0
			public const int FileViewer = 2131558560;
			
			// aapt resource value: 0x7f0b00a1
			public const int FindAProviderDetailFragment = 2131558561;
			
			// aapt resource value: 0x7f0b00a2
			public const int FindAProviderFragment = 2131558562;
			
			// aapt resource value: 0x7f0b00a3
			public const int FindAProviderListItem = 2131558563;
			
			// aapt resource value: 0x7f0b00a4
			public const int FindAProviderSubDetailsFragment = 2131558564;
			
			// aapt resource value: 0x7f0b00a5
			public const int FindAProviderTitleView = 2131558565;
			
			// aapt resource value: 0x7f0b00a6
			public const int FindAProviderWhatToAskFragment = 2131558566;
			
			// aapt resource value: 0x7f0b00a7
			public const int FindProviderMenuItem = 2131558567;
			
			// aapt resource value: 0x7f0b00a8
			public const int FindProviderOshcMenuItem = 2131558568;
			
			// aapt resource value: 0x7f0b00a9
			public const int fingerprint_dialog_layout = 2131558569;
			
			// aapt resource value: 0x7f0b00aa
			public const int ForceLogoutLayout = 2131558570;
			
			// aapt resource value: 0x7f0b00ab
			public const int FormHostFragment = 2131558571;
			
			// aapt resource value: 0x7f0b00ac
			public const int FormHostLayout = 2131558572;
			
			// aapt resource value: 0x7f0b00ad
			public const int HealthShareActivityLayout = 2131558573;
			
			// aapt resource value: 0x7f0b00ae
			public const int HealthShareFragment = 2131558574;
			
			// aapt resource value: 0x7f0b00af
			public const int HomeScreenFooterItem = 2131558575;
			
			// aapt resource value: 0x7f0b00b0
			public const int HomeScreenHeaderItem = 2131558576;
			
			// aapt resource value: 0x7f0b00b1
			public const int HomeScreenItem = 2131558577;
			
			// aapt resource value: 0x7f0b00b2
			public const int HorizontalIconSecondaryButtonLayout = 2131558578;
			
			// aapt resource value: 0x7f0b00b3
			public const int HorizontalSecondaryButtonLayout = 2131558579;
			
			// aapt resource value: 0x7f0b00b4
			public const int InAppPdfViewerLayout = 2131558580;
			
			// aapt resource value: 0x7f0b00b5
			public const int InAppWebView = 2131558581;
			
			// aapt resource value: 0x7f0b00b6
			public const int InboxLayout = 2131558582;
			
			// aapt resource value: 0x7f0b00b7
			public const int InboxMenuItem = 2131558583;
			
			// aapt resource value: 0x7f0b00b8
			public const int InboxSummaryItem = 2131558584;
			
			// aapt resource value: 0x7f0b00b9
			public const int LicencesActivity = 2131558585;
			
			// aapt resource value: 0x7f0b00ba
			public const int LockLayout = 2131558586;
			
			// aapt resource value: 0x7f0b00ce
			public const int lpinfra_ui_base_enter_message_layout = 2131558606;
			
			// aapt resource value: 0x7f0b00cf
			public const int lpinfra_ui_chat_bubble_end = 2131558607;
			
			// aapt resource value: 0x7f0b00d0
			public const int lpinfra_ui_chat_bubble_middle = 2131558608;
			
			// aapt resource value: 0x7f0b00d1
			public const int lpinfra_ui_chat_bubble_start = 2131558609;
			
			// aapt resource value: 0x7f0b00d2
			public const int lpinfra_ui_chat_header_layout = 2131558610;
			
			// aapt resource value: 0x7f0b00d3
			public const int lpinfra_ui_edit_text = 2131558611;
			
			// aapt resource value: 0x7f0b00d4
			public const int lpinfra_ui_enter_message_layout = 2131558612;
			
			// aapt resource value: 0x7f0b00d5
			public const int lpinfra_ui_enter_message_preview_content_layout = 2131558613;
			
			// aapt resource value: 0x7f0b00d6
			public const int lpinfra_ui_enter_message_with_mic_layout = 2131558614;
			
			// aapt resource value: 0x7f0b00d7
			public const int lpinfra_ui_tooltip_layout = 2131558615;
			
			// aapt resource value: 0x7f0b00d8
			public const int lpmessaging_ui_activity_conversation = 2131558616;
			
			// aapt resource value: 0x7f0b00d9
			public const int lpmessaging_ui_atachment_menu_layout = 2131558617;
			
			// aapt resource value: 0x7f0b00da
			public const int lpmessaging_ui_chat_bubble_agent = 2131558618;
			
			// aapt resource value: 0x7f0b00db
			public const int lpmessaging_ui_chat_bubble_agent_is_typing = 2131558619;
			
			// aapt resource value: 0x7f0b00dc
			public const int lpmessaging_ui_chat_bubble_brand = 2131558620;
			
			// aapt resource value: 0x7f0b00dd
			public const int lpmessaging_ui_chat_bubble_cobrowse = 2131558621;
			
			// aapt resource value: 0x7f0b00de
			public const int lpmessaging_ui_chat_bubble_consumer = 2131558622;
			
			// aapt resource value: 0x7f0b00df
			public const int lpmessaging_ui_chat_bubble_controller_system = 2131558623;
			
			// aapt resource value: 0x7f0b00e0
			public const int lpmessaging_ui_chat_bubble_empty = 2131558624;
			
			// aapt resource value: 0x7f0b00e1
			public const int lpmessaging_ui_chat_bubble_load_more = 2131558625;
			
			// aapt resource value: 0x7f0b00e2
			public const int lpmessaging_ui_chat_bubble_sc_element_text_view = 2131558626;
			
			// aapt resource value: 0x7f0b00e3
			public const int lpmessaging_ui_chat_bubble_system = 2131558627;
			
			// aapt resource value: 0x7f0b00e4
			public const int lpmessaging_ui_chat_bubble_system_dialog_resolved = 2131558628;
			
			// aapt resource value: 0x7f0b00e5
			public const int lpmessaging_ui_chat_bubble_system_resolved = 2131558629;
			
			// aapt resource value: 0x7f0b00e6
			public const int lpmessaging_ui_chat_bubble_unread_indicator = 2131558630;
			
			// aapt resource value: 0x7f0b00e7
			public const int lpmessaging_ui_chat_form_invitation_bubble_agent = 2131558631;
			
			// aapt resource value: 0x7f0b00e8
			public const int lpmessaging_ui_chat_image_bubble_agent = 2131558632;
			
			// aapt resource value: 0x7f0b00e9
			public const int lpmessaging_ui_chat_image_bubble_consumer = 2131558633;
			
			// aapt resource value: 0x7f0b00ea
			public const int lpmessaging_ui_chat_structured_content_agent = 2131558634;
			
			// aapt resource value: 0x7f0b00eb
			public const int lpmessaging_ui_chat_url_bubble_agent = 2131558635;
			
			// aapt resource value: 0x7f0b00ec
			public const int lpmessaging_ui_chat_url_bubble_consumer = 2131558636;
			
			// aapt resource value: 0x7f0b00ed
			public const int lpmessaging_ui_chat_url_small_bubble_agent = 2131558637;
			
			// aapt resource value: 0x7f0b00ee
			public const int lpmessaging_ui_chat_url_small_bubble_consumer = 2131558638;
			
			// aapt resource value: 0x7f0b00ef
			public const int lpmessaging_ui_chat_voice_bubble_consumer = 2131558639;
			
			// aapt resource value: 0x7f0b00f0
			public const int lpmessaging_ui_cobrowse_layout = 2131558640;
			
			// aapt resource value: 0x7f0b00f1
			public const int lpmessaging_ui_feedback_avatar_view_details = 2131558641;
			
			// aapt resource value: 0x7f0b00f2
			public const int lpmessaging_ui_feedback_avatar_view_details_content = 2131558642;
			
			// aapt resource value: 0x7f0b00f3
			public const int lpmessaging_ui_feedback_layout = 2131558643;
			
			// aapt resource value: 0x7f0b00f4
			public const int lpmessaging_ui_feedback_layout_content = 2131558644;
			
			// aapt resource value: 0x7f0b00f5
			public const int lpmessaging_ui_final_submit = 2131558645;
			
			// aapt resource value: 0x7f0b00f6
			public const int lpmessaging_ui_form_layout = 2131558646;
			
			// aapt resource value: 0x7f0b00f7
			public const int lpmessaging_ui_form_layout_content = 2131558647;
			
			// aapt resource value: 0x7f0b00f8
			public const int lpmessaging_ui_fragment_caption_preview = 2131558648;
			
			// aapt resource value: 0x7f0b00f9
			public const int lpmessaging_ui_fragment_container = 2131558649;
			
			// aapt resource value: 0x7f0b00fa
			public const int lpmessaging_ui_fragment_conversation = 2131558650;
			
			// aapt resource value: 0x7f0b00fb
			public const int lpmessaging_ui_fragment_full_image = 2131558651;
			
			// aapt resource value: 0x7f0b00fc
			public const int lpmessaging_ui_scroll_indicator = 2131558652;
			
			// aapt resource value: 0x7f0b00fd
			public const int lpmessaging_ui_status_image = 2131558653;
			
			// aapt resource value: 0x7f0b00fe
			public const int lpmessaging_ui_status_text = 2131558654;
			
			// aapt resource value: 0x7f0b00ff
			public const int lpmessaging_ui_toolbar_avatar_title = 2131558655;
			
			// aapt resource value: 0x7f0b0100
			public const int lpmessaging_ui_toolbar_caption_preview = 2131558656;
			
			// aapt resource value: 0x7f0b0101
			public const int lpmessaging_ui_toolbar_chat = 2131558657;
			
			// aapt resource value: 0x7f0b0102
			public const int lpmessaging_ui_toolbar_cobrowse = 2131558658;
			
			// aapt resource value: 0x7f0b0103
			public const int lpmessaging_ui_toolbar_pci = 2131558659;
			
			// aapt resource value: 0x7f0b0104
			public const int lpmesseging_ui_image_with_progressbar = 2131558660;
			
			// aapt resource value: 0x7f0b00bb
			public const int lp_layout_calendar_container = 2131558587;
			
			// aapt resource value: 0x7f0b00bc
			public const int lp_layout_calendar_day = 2131558588;
			
			// aapt resource value: 0x7f0b00bd
			public const int lp_layout_calendar_main = 2131558589;
			
			// aapt resource value: 0x7f0b00be
			public const int lp_layout_calendar_month = 2131558590;
			
			// aapt resource value: 0x7f0b00bf
			public const int lp_layout_calendar_week = 2131558591;
			
			// aapt resource value: 0x7f0b00c0
			public const int lp_layout_calendar_week_days = 2131558592;
			
			// aapt resource value: 0x7f0b00c1
			public const int lp_layout_pager_month = 2131558593;
			
			// aapt resource value: 0x7f0b00c2
			public const int lp_spinner_item = 2131558594;
			
			// aapt resource value: 0x7f0b00c3
			public const int lp_structured_content_bubble_carousel = 2131558595;
			
			// aapt resource value: 0x7f0b00c4
			public const int lp_structured_content_bubble_element_button = 2131558596;
			
			// aapt resource value: 0x7f0b00c5
			public const int lp_structured_content_bubble_element_image = 2131558597;
			
			// aapt resource value: 0x7f0b00c6
			public const int lp_structured_content_bubble_element_map = 2131558598;
			
			// aapt resource value: 0x7f0b00c7
			public const int lp_structured_content_bubble_element_quick_replies = 2131558599;
			
			// aapt resource value: 0x7f0b00c8
			public const int lp_structured_content_bubble_element_text_view = 2131558600;
			
			// aapt resource value: 0x7f0b00c9
			public const int lp_structured_content_bubble_horizontal_separator = 2131558601;
			
			// aapt resource value: 0x7f0b00ca
			public const int lp_structured_content_bubble_layout_horizontal = 2131558602;
			
			// aapt resource value: 0x7f0b00cb
			public const int lp_structured_content_bubble_layout_vertical = 2131558603;
			
			// aapt resource value: 0x7f0b00cc
			public const int lp_structured_content_bubble_quick_reply_button = 2131558604;
			
			// aapt resource value: 0x7f0b00cd
			public const int lp_structured_content_bubble_vertical_separator = 2131558605;
			
			// aapt resource value: 0x7f0b0105
			public const int m3_alert_dialog = 2131558661;
			
			// aapt resource value: 0x7f0b0106
			public const int m3_alert_dialog_actions = 2131558662;
			
			// aapt resource value: 0x7f0b0107
			public const int m3_alert_dialog_title = 2131558663;
			
			// aapt resource value: 0x7f0b0108
			public const int m3_auto_complete_simple_item = 2131558664;
			
			// aapt resource value: 0x7f0b0109
			public const int m3_side_sheet_dialog = 2131558665;
			
			// aapt resource value: 0x7f0b010a
			public const int MainContactMenuItem = 2131558666;
			
			// aapt resource value: 0x7f0b010b
			public const int MainCover = 2131558667;
			
			// aapt resource value: 0x7f0b010c
			public const int MainLayout = 2131558668;
			
			// aapt resource value: 0x7f0b010d
			public const int MainLayoutUplifted = 2131558669;
			
			// aapt resource value: 0x7f0b010e
			public const int ManageCoverHeader = 2131558670;
			
			// aapt resource value: 0x7f0b010f
			public const int ManageCoverLayout = 2131558671;
			
			// aapt resource value: 0x7f0b0110
			public const int ManageCoverRow = 2131558672;
			
			// aapt resource value: 0x7f0b0111
			public const int ManageCoverSectionHeader = 2131558673;
			
			// aapt resource value: 0x7f0b0112
			public const int MarketingCommunicationItem = 2131558674;
			
			// aapt resource value: 0x7f0b0113
			public const int material_chip_input_combo = 2131558675;
			
			// aapt resource value: 0x7f0b0114
			public const int material_clock_display = 2131558676;
			
			// aapt resource value: 0x7f0b0115
			public const int material_clock_display_divider = 2131558677;
			
			// aapt resource value: 0x7f0b0116
			public const int material_clock_period_toggle = 2131558678;
			
			// aapt resource value: 0x7f0b0117
			public const int material_clock_period_toggle_land = 2131558679;
			
			// aapt resource value: 0x7f0b0118
			public const int material_clockface_textview = 2131558680;
			
			// aapt resource value: 0x7f0b0119
			public const int material_clockface_view = 2131558681;
			
			// aapt resource value: 0x7f0b011a
			public const int material_radial_view_group = 2131558682;
			
			// aapt resource value: 0x7f0b011b
			public const int material_textinput_timepicker = 2131558683;
			
			// aapt resource value: 0x7f0b011c
			public const int material_time_chip = 2131558684;
			
			// aapt resource value: 0x7f0b011d
			public const int material_time_input = 2131558685;
			
			// aapt resource value: 0x7f0b011e
			public const int material_timepicker = 2131558686;
			
			// aapt resource value: 0x7f0b011f
			public const int material_timepicker_dialog = 2131558687;
			
			// aapt resource value: 0x7f0b0120
			public const int material_timepicker_textinput_display = 2131558688;
			
			// aapt resource value: 0x7f0b0121
			public const int obvetra_activity_full_form = 2131558689;
			
			// aapt resource value: 0x7f0b0122
			public const int obvetra_activity_modal_form = 2131558690;
			
			// aapt resource value: 0x7f0b0123
			public const int obvetra_thank_you_promt_dialog = 2131558691;
			
			// aapt resource value: 0x7f0b0124
			public const int MedicalClaimTreatmentItemsFragment = 2131558692;
			
			// aapt resource value: 0x7f0b0125
			public const int MessagingFragmentLayout = 2131558693;
			
			// aapt resource value: 0x7f0b0126
			public const int MoreMenuLayout = 2131558694;
			
			// aapt resource value: 0x7f0b0127
			public const int mtrl_alert_dialog = 2131558695;
			
			// aapt resource value: 0x7f0b0128
			public const int mtrl_alert_dialog_actions = 2131558696;
			
			// aapt resource value: 0x7f0b0129
			public const int mtrl_alert_dialog_title = 2131558697;
			
			// aapt resource value: 0x7f0b012a
			public const int mtrl_alert_select_dialog_item = 2131558698;
			
			// aapt resource value: 0x7f0b012b
			public const int mtrl_alert_select_dialog_multichoice = 2131558699;
			
			// aapt resource value: 0x7f0b012c
			public const int mtrl_alert_select_dialog_singlechoice = 2131558700;
			
			// aapt resource value: 0x7f0b012d
			public const int mtrl_auto_complete_simple_item = 2131558701;
			
			// aapt resource value: 0x7f0b012e
			public const int mtrl_calendar_day = 2131558702;
			
			// aapt resource value: 0x7f0b012f
			public const int mtrl_calendar_day_of_week = 2131558703;
			
			// aapt resource value: 0x7f0b0130
			public const int mtrl_calendar_days_of_week = 2131558704;
			
			// aapt resource value: 0x7f0b0131
			public const int mtrl_calendar_horizontal = 2131558705;
			
			// aapt resource value: 0x7f0b0132
			public const int mtrl_calendar_month = 2131558706;
			
			// aapt resource value: 0x7f0b0133
			public const int mtrl_calendar_month_labeled = 2131558707;
			
			// aapt resource value: 0x7f0b0134
			public const int mtrl_calendar_month_navigation = 2131558708;
			
			// aapt resource value: 0x7f0b0135
			public const int mtrl_calendar_months = 2131558709;
			
			// aapt resource value: 0x7f0b0136
			public const int mtrl_calendar_vertical = 2131558710;
			
			// aapt resource value: 0x7f0b0137
			public const int mtrl_calendar_year = 2131558711;
			
			// aapt resource value: 0x7f0b0138
			public const int mtrl_layout_snackbar = 2131558712;
			
			// aapt resource value: 0x7f0b0139
			public const int mtrl_layout_snackbar_include = 2131558713;
			
			// aapt resource value: 0x7f0b013a
			public const int mtrl_navigation_rail_item = 2131558714;
			
			// aapt resource value: 0x7f0b013b
			public const int mtrl_picker_actions = 2131558715;
			
			// aapt resource value: 0x7f0b013c
			public const int mtrl_picker_dialog = 2131558716;
			
			// aapt resource value: 0x7f0b013d
			public const int mtrl_picker_fullscreen = 2131558717;
			
			// aapt resource value: 0x7f0b013e
			public const int mtrl_picker_header_dialog = 2131558718;
			
			// aapt resource value: 0x7f0b013f
			public const int mtrl_picker_header_fullscreen = 2131558719;
			
			// aapt resource value: 0x7f0b0140
			public const int mtrl_picker_header_selection_text = 2131558720;
			
			// aapt resource value: 0x7f0b0141
			public const int mtrl_picker_header_title_text = 2131558721;
			
			// aapt resource value: 0x7f0b0142
			public const int mtrl_picker_header_toggle = 2131558722;
			
			// aapt resource value: 0x7f0b0143
			public const int mtrl_picker_text_input_date = 2131558723;
			
			// aapt resource value: 0x7f0b0144
			public const int mtrl_picker_text_input_date_range = 2131558724;
			
			// aapt resource value: 0x7f0b0145
			public const int mtrl_search_bar = 2131558725;
			
			// aapt resource value: 0x7f0b0146
			public const int mtrl_search_view = 2131558726;
			
			// aapt resource value: 0x7f0b0147
			public const int MultiFactorAuthEnterCodeFragmentLayout = 2131558727;
			
			// aapt resource value: 0x7f0b0148
			public const int MultiOptionDialogItem = 2131558728;
			
			// aapt resource value: 0x7f0b0149
			public const int MultiOptionDialogLayout = 2131558729;
			
			// aapt resource value: 0x7f0b014a
			public const int MultipleDigitalCardDialogLayout = 2131558730;
			
			// aapt resource value: 0x7f0b014b
			public const int NonSwipableAttachmentItem = 2131558731;
			
			// aapt resource value: 0x7f0b014c
			public const int notification_action = 2131558732;
			
			// aapt resource value: 0x7f0b014d
			public const int notification_action_tombstone = 2131558733;
			
			// aapt resource value: 0x7f0b014e
			public const int notification_media_action = 2131558734;
			
			// aapt resource value: 0x7f0b014f
			public const int notification_media_cancel_action = 2131558735;
			
			// aapt resource value: 0x7f0b0150
			public const int notification_template_big_media = 2131558736;
			
			// aapt resource value: 0x7f0b0151
			public const int notification_template_big_media_custom = 2131558737;
			
			// aapt resource value: 0x7f0b0152
			public const int notification_template_big_media_narrow = 2131558738;
			
			// aapt resource value: 0x7f0b0153
			public const int notification_template_big_media_narrow_custom = 2131558739;
			
			// aapt resource value: 0x7f0b0154
			public const int notification_template_custom_big = 2131558740;
			
			// aapt resource value: 0x7f0b0155
			public const int notification_template_icon_group = 2131558741;
			
			// aapt resource value: 0x7f0b0156
			public const int notification_template_lines_media = 2131558742;
			
			// aapt resource value: 0x7f0b0157
			public const int notification_template_media = 2131558743;
			
			// aapt resource value: 0x7f0b0158
			public const int notification_template_media_custom = 2131558744;
			
			// aapt resource value: 0x7f0b0159
			public const int notification_template_part_chronometer = 2131558745;
			
			// aapt resource value: 0x7f0b015a
			public const int notification_template_part_time = 2131558746;
			
			// aapt resource value: 0x7f0b015b
			public const int onboarding_indicator = 2131558747;
			
			// aapt resource value: 0x7f0b015c
			public const int OnboardingFragmentV3 = 2131558748;
			
			// aapt resource value: 0x7f0b015d
			public const int OnboardingInfoSetIdentityFragment = 2131558749;
			
			// aapt resource value: 0x7f0b015e
			public const int OnboardingSetPinLayout = 2131558750;
			
			// aapt resource value: 0x7f0b015f
			public const int OnboardingStep1 = 2131558751;
			
			// aapt resource value: 0x7f0b0160
			public const int OnboardingStepTemplate = 2131558752;
			
			// aapt resource value: 0x7f0b0161
			public const int OnboardingWithLottieLayout = 2131558753;
			
			// aapt resource value: 0x7f0b0162
			public const int OnboardingWithTileLayout = 2131558754;
			
			// aapt resource value: 0x7f0b0163
			public const int OneOffPaymentLayout = 2131558755;
			
			// aapt resource value: 0x7f0b0164
			public const int OptionsButton = 2131558756;
			
			// aapt resource value: 0x7f0b0165
			public const int OrthodonticQuestionsStepLayout = 2131558757;
			
			// aapt resource value: 0x7f0b0166
			public const int OshcClaimConfirmDetailsStepFragment = 2131558758;
			
			// aapt resource value: 0x7f0b0167
			public const int OshcClaimDetailsStepFragment = 2131558759;
			
			// aapt resource value: 0x7f0b0168
			public const int OshcClaimError = 2131558760;
			
			// aapt resource value: 0x7f0b0169
			public const int OshcClaimPersonCoverListItem = 2131558761;
			
			// aapt resource value: 0x7f0b016a
			public const int OshcClaimSuccess = 2131558762;
			
			// aapt resource value: 0x7f0b016b
			public const int OshcClaimSuccessAttachmentItem = 2131558763;
			
			// aapt resource value: 0x7f0b016c
			public const int OshcClaimTermsConditionsStepFragment = 2131558764;
			
			// aapt resource value: 0x7f0b016d
			public const int OtherCommunicationItem = 2131558765;
			
			// aapt resource value: 0x7f0b016e
			public const int PaymentConfirmationLayout = 2131558766;
			
			// aapt resource value: 0x7f0b016f
			public const int PaymentDetailsLayout = 2131558767;
			
			// aapt resource value: 0x7f0b0170
			public const int PaymentOptionLayout = 2131558768;
			
			// aapt resource value: 0x7f0b0171
			public const int PaymentOutageFragment = 2131558769;
			
			// aapt resource value: 0x7f0b0172
			public const int PaymentResultFragment = 2131558770;
			
			// aapt resource value: 0x7f0b0173
			public const int PaymentReviewLayout = 2131558771;
			
			// aapt resource value: 0x7f0b0174
			public const int PaymentsDirectDebitLayout = 2131558772;
			
			// aapt resource value: 0x7f0b0175
			public const int PaymentsInArrearsMenuItem = 2131558773;
			
			// aapt resource value: 0x7f0b0176
			public const int PaymentsMenuItem = 2131558774;
			
			// aapt resource value: 0x7f0b0177
			public const int PaypalTabLayout = 2131558775;
			
			// aapt resource value: 0x7f0b0178
			public const int PdfImageView = 2131558776;
			
			// aapt resource value: 0x7f0b0179
			public const int PharmacyItemSearchHeaderLayout = 2131558777;
			
			// aapt resource value: 0x7f0b017a
			public const int PharmacyItemSearchLayout = 2131558778;
			
			// aapt resource value: 0x7f0b017b
			public const int PharmacyTreatmentItemsLayout = 2131558779;
			
			// aapt resource value: 0x7f0b017c
			public const int PhoneNumberFragment = 2131558780;
			
			// aapt resource value: 0x7f0b017d
			public const int PinLockFragment = 2131558781;
			
			// aapt resource value: 0x7f0b017e
			public const int PoliciesLayout = 2131558782;
			
			// aapt resource value: 0x7f0b017f
			public const int PolicySelectorLayout = 2131558783;
			
			// aapt resource value: 0x7f0b0180
			public const int PolicyView = 2131558784;
			
			// aapt resource value: 0x7f0b0181
			public const int PopupScreenLayout = 2131558785;
			
			// aapt resource value: 0x7f0b0182
			public const int PrimaryButtonLayout = 2131558786;
			
			// aapt resource value: 0x7f0b0183
			public const int ProviderDetailsListItem = 2131558787;
			
			// aapt resource value: 0x7f0b0184
			public const int ReferringProviderStepLayout = 2131558788;
			
			// aapt resource value: 0x7f0b0185
			public const int SearchByProviderGPLayout = 2131558789;
			
			// aapt resource value: 0x7f0b0186
			public const int SearchByProviderNameLayout = 2131558790;
			
			// aapt resource value: 0x7f0b0187
			public const int SearchByProviderNumberLayout = 2131558791;
			
			// aapt resource value: 0x7f0b0188
			public const int SearchByProviderPharmacyLayout = 2131558792;
			
			// aapt resource value: 0x7f0b0189
			public const int select_dialog_item_material = 2131558793;
			
			// aapt resource value: 0x7f0b018a
			public const int select_dialog_multichoice_material = 2131558794;
			
			// aapt resource value: 0x7f0b018b
			public const int select_dialog_singlechoice_material = 2131558795;
			
			// aapt resource value: 0x7f0b018c
			public const int ServiceSelectionSearchItem = 2131558796;
			
			// aapt resource value: 0x7f0b018d
			public const int ServiceSelectionSearchLayout = 2131558797;
			
			// aapt resource value: 0x7f0b018e
			public const int SettingsChangePinFragment = 2131558798;
			
			// aapt resource value: 0x7f0b018f
			public const int SettingsCommPrefsFragment = 2131558799;
			
			// aapt resource value: 0x7f0b0190
			public const int SettingsDeleteAccountLayout = 2131558800;
			
			// aapt resource value: 0x7f0b0191
			public const int SettingsDigitalCardPrefsFragment = 2131558801;
			
			// aapt resource value: 0x7f0b0192
			public const int SettingsFragment = 2131558802;
			
			// aapt resource value: 0x7f0b0193
			public const int SettingsMenuItemLayout = 2131558803;
			
			// aapt resource value: 0x7f0b0194
			public const int SettingsMenuSectionLayout = 2131558804;
			
			// aapt resource value: 0x7f0b0195
			public const int SettingsUpdateAddressFragmentLegacy = 2131558805;
			
			// aapt resource value: 0x7f0b0196
			public const int SettingsUpdateContactAddressItem = 2131558806;
			
			// aapt resource value: 0x7f0b0197
			public const int SettingsUpdateContactDetailsAddressContainer = 2131558807;
			
			// aapt resource value: 0x7f0b0198
			public const int SettingsUpdateContactDetailsEmailContainer = 2131558808;
			
			// aapt resource value: 0x7f0b0199
			public const int SettingsUpdateContactDetailsPhoneContainer = 2131558809;
			
			// aapt resource value: 0x7f0b019a
			public const int SettingsUpdateContactEmailItem = 2131558810;
			
			// aapt resource value: 0x7f0b019b
			public const int SettingsUpdateContactFragment = 2131558811;
			
			// aapt resource value: 0x7f0b019c
			public const int SettingsUpdateContactFragmentLegacy = 2131558812;
			
			// aapt resource value: 0x7f0b019d
			public const int SettingsUpdateContactPhoneItem = 2131558813;
			
			// aapt resource value: 0x7f0b019e
			public const int SignInSecurityLayout = 2131558814;
			
			// aapt resource value: 0x7f0b019f
			public const int snack_bar_layout = 2131558815;
			
			// aapt resource value: 0x7f0b01a0
			public const int SpinnerItemLayout = 2131558816;
			
			// aapt resource value: 0x7f0b01a1
			public const int SplashScreen = 2131558817;
			
			// aapt resource value: 0x7f0b01a2
			public const int StartClaim = 2131558818;
			
			// aapt resource value: 0x7f0b01a3
			public const int StartClaimToolbar = 2131558819;
			
			// aapt resource value: 0x7f0b01a4
			public const int SummaryItem = 2131558820;
			
			// aapt resource value: 0x7f0b01a5
			public const int SummaryItemLifetimeLimit = 2131558821;
			
			// aapt resource value: 0x7f0b01a6
			public const int SummaryItemNotAvailable = 2131558822;
			
			// aapt resource value: 0x7f0b01a7
			public const int SummaryItemTopUpBonus = 2131558823;
			
			// aapt resource value: 0x7f0b01a8
			public const int SummaryItemUnlimited = 2131558824;
			
			// aapt resource value: 0x7f0b01a9
			public const int support_simple_spinner_dropdown_item = 2131558825;
			
			// aapt resource value: 0x7f0b01aa
			public const int TreatmentContextMenuItem = 2131558826;
			
			// aapt resource value: 0x7f0b01ab
			public const int TreatmentContextMenuLayout = 2131558827;
			
			// aapt resource value: 0x7f0b01ac
			public const int TreatmentLayout = 2131558828;
			
			// aapt resource value: 0x7f0b01ad
			public const int TreatmentsUpliftedArrearsHeader = 2131558829;
			
			// aapt resource value: 0x7f0b01ae
			public const int UnderAgePolicyLayout = 2131558830;
			
			// aapt resource value: 0x7f0b01af
			public const int UnsubmittedClaimFragment = 2131558831;
			
			// aapt resource value: 0x7f0b01b0
			public const int UnsubmittedClaimTreatmentLayout = 2131558832;
			
			// aapt resource value: 0x7f0b01b1
			public const int UpdateAddressFragment = 2131558833;
			
			// aapt resource value: 0x7f0b01b2
			public const int UpdateEmailBanner = 2131558834;
			
			// aapt resource value: 0x7f0b01b3
			public const int UpdateMobileBanner = 2131558835;
			
			// aapt resource value: 0x7f0b01b4
			public const int UpliftedClaimTreatmentsFooter = 2131558836;
			
			// aapt resource value: 0x7f0b01b5
			public const int UpliftedClaimTreatmentsHeader = 2131558837;
			
			// aapt resource value: 0x7f0b01b6
			public const int UpliftedOneOffPaymentLayout = 2131558838;
			
			// aapt resource value: 0x7f0b01b7
			public const int UpliftedOneOffPaymentsBankAccountTabLayout = 2131558839;
			
			// aapt resource value: 0x7f0b01b8
			public const int UpliftedOneOffPaymentsCreditCardTabLayout = 2131558840;
			
			// aapt resource value: 0x7f0b01b9
			public const int VerticalSecondaryButtonLayout = 2131558841;
			
			// aapt resource value: 0x7f0b01ba
			public const int VerticalSecondaryButtonNoBorderLayout = 2131558842;
			
			// aapt resource value: 0x7f0b01be
			public const int ViewCover = 2131558846;
			
			// aapt resource value: 0x7f0b01bf
			public const int ViewCoverUplifted = 2131558847;
			
			// aapt resource value: 0x7f0b01bb
			public const int view_banner = 2131558843;
			
			// aapt resource value: 0x7f0b01bc
			public const int view_base_banner = 2131558844;
			
			// aapt resource value: 0x7f0b01bd
			public const int view_float = 2131558845;
			
			// aapt resource value: 0x7f0b01c0
			public const int WaitDialog = 2131558848;
			
			// aapt resource value: 0x7f0b01c1
			public const int WebViewActivity = 2131558849;
			
			// aapt resource value: 0x7f0b01c2
			public const int WelcomeFragmentLayout = 2131558850;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			// aapt resource value: 0x7f0d0000
			public const int extras_make_claim = 2131689472;
			
			// aapt resource value: 0x7f0d0001
			public const int lpmessaging_ui_action_mode_item_menu = 2131689473;
			
			// aapt resource value: 0x7f0d0002
			public const int lpmessaging_ui_item_conversation_actions_menu = 2131689474;
			
			// aapt resource value: 0x7f0d0003
			public const int lpmessaging_ui_item_copy_menu = 2131689475;
			
			// aapt resource value: 0x7f0d0004
			public const int menu_main = 2131689476;
			
			// aapt resource value: 0x7f0d0005
			public const int messaging_menu = 2131689477;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class Mipmap {
			
			// aapt resource value: 0x7f0e0000
			public const int ic_launcher = 2131755008;
			
			// aapt resource value: 0x7f0e0001
			public const int ic_round_launcher = 2131755009;
			
			// aapt resource value: 0x7f0e0002
			public const int launcher_fg = 2131755010;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public class Raw {
			
			// aapt resource value: 0x7f100000
			public const int amu_ballon_gx_prefix = 2131886080;
			
			// aapt resource value: 0x7f100001
			public const int amu_basic_folder = 2131886081;
			
			// aapt resource value: 0x7f100002
			public const int amu_basic_placemark = 2131886082;
			
			// aapt resource value: 0x7f100003
			public const int amu_cdata = 2131886083;
			
			// aapt resource value: 0x7f100004
			public const int amu_default_balloon = 2131886084;
			
			// aapt resource value: 0x7f100005
			public const int amu_document_nest = 2131886085;
			
			// aapt resource value: 0x7f100006
			public const int amu_draw_order_ground_overlay = 2131886086;
			
			// aapt resource value: 0x7f100007
			public const int amu_extended_data = 2131886087;
			
			// aapt resource value: 0x7f100008
			public const int amu_ground_overlay = 2131886088;
			
			// aapt resource value: 0x7f100009
			public const int amu_ground_overlay_color = 2131886089;
			
			// aapt resource value: 0x7f10000a
			public const int amu_inline_style = 2131886090;
			
			// aapt resource value: 0x7f10000b
			public const int amu_multigeometry_placemarks = 2131886091;
			
			// aapt resource value: 0x7f10000c
			public const int amu_multiple_placemarks = 2131886092;
			
			// aapt resource value: 0x7f10000d
			public const int amu_nested_folders = 2131886093;
			
			// aapt resource value: 0x7f10000e
			public const int amu_nested_multigeometry = 2131886094;
			
			// aapt resource value: 0x7f10000f
			public const int amu_poly_style_boolean_alpha = 2131886095;
			
			// aapt resource value: 0x7f100010
			public const int amu_poly_style_boolean_numeric = 2131886096;
			
			// aapt resource value: 0x7f100011
			public const int amu_unknwown_folder = 2131886097;
			
			// aapt resource value: 0x7f100012
			public const int amu_unsupported = 2131886098;
			
			// aapt resource value: 0x7f100013
			public const int amu_visibility_ground_overlay = 2131886099;
			
			// aapt resource value: 0x7f100014
			public const int check_your_extras = 2131886100;
			
			// aapt resource value: 0x7f100015
			public const int digital_cards_loop = 2131886101;
			
			// aapt resource value: 0x7f100016
			public const int digital_cards_start = 2131886102;
			
			// aapt resource value: 0x7f100017
			public const int documentstream_np = 2131886103;
			
			// aapt resource value: 0x7f100018
			public const int firebase_common_keep = 2131886104;
			
			// aapt resource value: 0x7f100019
			public const int Licences = 2131886105;
			
			// aapt resource value: 0x7f10001a
			public const int make_claims = 2131886106;
			
			// aapt resource value: 0x7f10001b
			public const int message_us = 2131886107;
			
			// aapt resource value: 0x7f10001c
			public const int nfc_tap = 2131886108;
			
			// aapt resource value: 0x7f10001d
			public const int runtime_configuration_keys = 2131886109;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public class Plurals {
			
			// aapt resource value: 0x7f0f0000
			public const int lp_accessibility_links = 2131820544;
			
			// aapt resource value: 0x7f0f0001
			public const int lp_ttr_message_days = 2131820545;
			
			// aapt resource value: 0x7f0f0002
			public const int lp_ttr_message_hours = 2131820546;
			
			// aapt resource value: 0x7f0f0003
			public const int lp_ttr_message_minutes = 2131820547;
			
			// aapt resource value: 0x7f0f0004
			public const int lp_unread_message = 2131820548;
			
			// aapt resource value: 0x7f0f0005
			public const int mtrl_badge_content_description = 2131820549;
			
			static Plurals() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Plurals() {
			}
		}
	}
}
#pragma warning restore 1591
