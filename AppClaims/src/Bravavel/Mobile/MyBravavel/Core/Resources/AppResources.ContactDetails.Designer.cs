namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    using App.Claims;
    
    
    internal sealed partial class AppResources {
        
        internal static string ClaimReviewTypeOfInjury {
            get {
                return ResourceManager.GetString(StringTable3.Get(157316), resourceCulture);
            }
        }
        
        internal static string ClaimReviewThirdPartyManagerHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(157292), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentHelpQuestion {
            get {
                return ResourceManager.GetString(StringTable3.Get(157249), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(157228), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemNumberQuestion {
            get {
                return ResourceManager.GetString(StringTable3.Get(157193), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemNumberAnswer {
            get {
                return ResourceManager.GetString(StringTable3.Get(158190), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemPatientQuestion {
            get {
                return ResourceManager.GetString(StringTable3.Get(158157), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemPatientAnswer {
            get {
                return ResourceManager.GetString(StringTable3.Get(158113), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemDefaultDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(158087), resourceCulture);
            }
        }
        
        internal static string MedicalTreatmentItemPatientLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(158072), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158047), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentSubtitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(157986), resourceCulture);
            }
        }
        
        internal static string MedicalDoctorUploadDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(157962), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentFileDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(157931), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentFileTypeRequirementText {
            get {
                return ResourceManager.GetString(StringTable3.Get(157940), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentFileHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(157869), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentFileText {
            get {
                return ResourceManager.GetString(StringTable3.Get(157835), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentFileTypeHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(157843), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentFileTypeText {
            get {
                return ResourceManager.GetString(StringTable3.Get(157821), resourceCulture);
            }
        }
        
        internal static string ClaimAttachmentMaximumAttachmentsSizeError {
            get {
                return ResourceManager.GetString(StringTable3.Get(157785), resourceCulture);
            }
        }
        
        internal static string OshcOtherClaimDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(157750), resourceCulture);
            }
        }
        
        internal static string OshcOtherClaimName {
            get {
                return ResourceManager.GetString(StringTable3.Get(157724), resourceCulture);
            }
        }
        
        internal static string OshcOtherUploadDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(158689), resourceCulture);
            }
        }
        
        internal static string RetailUploadDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(158670), resourceCulture);
            }
        }
        
        internal static string DomesticMedicalAddNewItemQuestionLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(158678), resourceCulture);
            }
        }
        
        internal static string DomesticMedicalEnterItemsTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158607), resourceCulture);
            }
        }
        
        internal static string DomesticMedicalEnterItemsBody {
            get {
                return ResourceManager.GetString(StringTable3.Get(158568), resourceCulture);
            }
        }
        
        internal static string DomesticMedicalStatementOfMedicareBenefits {
            get {
                return ResourceManager.GetString(StringTable3.Get(158538), resourceCulture);
            }
        }
        
        internal static string DomesticMedicalStatementOfClaimAndBenefitPayment {
            get {
                return ResourceManager.GetString(StringTable3.Get(158503), resourceCulture);
            }
        }
        
        internal static string PhoneNumberMobileTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158486), resourceCulture);
            }
        }
        
        internal static string PhoneNumberHomeTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158463), resourceCulture);
            }
        }
        
        internal static string PhoneNumberAlternateTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158402), resourceCulture);
            }
        }
        
        internal static string PhoneNumberOneNumberReplaceText {
            get {
                return ResourceManager.GetString(StringTable3.Get(158376), resourceCulture);
            }
        }
        
        internal static string PhoneNumberOneNumberRemoveText {
            get {
                return ResourceManager.GetString(StringTable3.Get(158344), resourceCulture);
            }
        }
        
        internal static string PhoneNumberPlaceholderMobileText {
            get {
                return ResourceManager.GetString(StringTable3.Get(158313), resourceCulture);
            }
        }
        
        internal static string PhoneNumberPlaceholderHomeText {
            get {
                return ResourceManager.GetString(StringTable3.Get(158280), resourceCulture);
            }
        }
        
        internal static string SaveText {
            get {
                return ResourceManager.GetString(StringTable3.Get(158249), resourceCulture);
            }
        }
        
        internal static string ContactDetailsTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158240), resourceCulture);
            }
        }
        
        internal static string ContactDetailsEmailSection {
            get {
                return ResourceManager.GetString(StringTable3.Get(158260), resourceCulture);
            }
        }
        
        internal static string ContactDetailsPhoneSection {
            get {
                return ResourceManager.GetString(StringTable3.Get(158225), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddressSection {
            get {
                return ResourceManager.GetString(StringTable3.Get(159230), resourceCulture);
            }
        }
        
        internal static string ContactDetailsEnableSms {
            get {
                return ResourceManager.GetString(StringTable3.Get(159193), resourceCulture);
            }
        }
        
        internal static string EditButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(159137), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAlternateEmail {
            get {
                return ResourceManager.GetString(StringTable3.Get(159166), resourceCulture);
            }
        }
        
        internal static string ContactDetailsPostalAddress {
            get {
                return ResourceManager.GetString(StringTable3.Get(159129), resourceCulture);
            }
        }
        
        internal static string ContactDetailsResidentialAddress {
            get {
                return ResourceManager.GetString(StringTable3.Get(159077), resourceCulture);
            }
        }
        
        internal static string ContactDetailsMobileNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(159044), resourceCulture);
            }
        }
        
        internal static string ContactDetailsHomeNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(159009), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddressConfirmed {
            get {
                return ResourceManager.GetString(StringTable3.Get(158984), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddressNotConfirmed {
            get {
                return ResourceManager.GetString(StringTable3.Get(158953), resourceCulture);
            }
        }
        
        internal static string ContactDetailsSelectorLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(158927), resourceCulture);
            }
        }
        
        internal static string AlternateAddressTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158891), resourceCulture);
            }
        }
        
        internal static string AlternateAddressHelp {
            get {
                return ResourceManager.GetString(StringTable3.Get(158909), resourceCulture);
            }
        }
        
        internal static string AlternateAddressDeleteHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(158848), resourceCulture);
            }
        }
        
        internal static string ResidentialAddressConfirmButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(158829), resourceCulture);
            }
        }
        
        internal static string ResidentialAddressTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158797), resourceCulture);
            }
        }
        
        internal static string PostalAddressTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(158805), resourceCulture);
            }
        }
        
        internal static string ResidentialAddressSameAsPostal {
            get {
                return ResourceManager.GetString(StringTable3.Get(158778), resourceCulture);
            }
        }
        
        internal static string SettingsAddressLine3 {
            get {
                return ResourceManager.GetString(StringTable3.Get(158747), resourceCulture);
            }
        }
        
        internal static string ResidentialAddressNote {
            get {
                return ResourceManager.GetString(StringTable3.Get(159726), resourceCulture);
            }
        }
        
        internal static string ContactDetailsGoToAddresses {
            get {
                return ResourceManager.GetString(StringTable3.Get(159735), resourceCulture);
            }
        }
        
        internal static string ContactDetailsUpdateMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(159699), resourceCulture);
            }
        }
        
        internal static string SettingsUpdateContactNumberHeaderText {
            get {
                return ResourceManager.GetString(StringTable3.Get(159679), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddressesHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(159633), resourceCulture);
            }
        }
        
        internal static string ContactDetailsEmailAddressPlaceholder {
            get {
                return ResourceManager.GetString(StringTable3.Get(159603), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddNewEmail {
            get {
                return ResourceManager.GetString(StringTable3.Get(159573), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddNewMobilePhone {
            get {
                return ResourceManager.GetString(StringTable3.Get(159539), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddNewHomePhone {
            get {
                return ResourceManager.GetString(StringTable3.Get(159507), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddNewPostalAddress {
            get {
                return ResourceManager.GetString(StringTable3.Get(159485), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAddNewResidentialAddress {
            get {
                return ResourceManager.GetString(StringTable3.Get(159443), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAlternatePhoneLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(159412), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAlternateAddressLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(159338), resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString(StringTable3.Get(159310), resourceCulture);
            }
        }
        
        internal static string ContactSavePending {
            get {
                return ResourceManager.GetString(StringTable3.Get(159303), resourceCulture);
            }
        }
        
        internal static string DeleteHomeNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(159316), resourceCulture);
            }
        }
        
        internal static string AlternateEmailRemoveLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(159291), resourceCulture);
            }
        }
        
        internal static string DeleteButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(159233), resourceCulture);
            }
        }
        
        internal static string DuplicateContactErrorTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(159260), resourceCulture);
            }
        }
        
        internal static string DuplicateEmailError {
            get {
                return ResourceManager.GetString(StringTable3.Get(160249), resourceCulture);
            }
        }
        
        internal static string DuplicateMobileNumberError {
            get {
                return ResourceManager.GetString(StringTable3.Get(160205), resourceCulture);
            }
        }
        
        internal static string DuplicateHomeNumberError {
            get {
                return ResourceManager.GetString(StringTable3.Get(160170), resourceCulture);
            }
        }
        
        internal static string AddressDuplicateOfAlternateError {
            get {
                return ResourceManager.GetString(StringTable3.Get(160177), resourceCulture);
            }
        }
        
        internal static string IsPostalSameAsResidentialError {
            get {
                return ResourceManager.GetString(StringTable3.Get(160144), resourceCulture);
            }
        }
        
        internal static string ContactDetailsInlineEmailSaveDialogTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(160113), resourceCulture);
            }
        }
        
        internal static string AccessibilitySelected {
            get {
                return ResourceManager.GetString(StringTable3.Get(160040), resourceCulture);
            }
        }
        
        internal static string CommPrefHeaderText {
            get {
                return ResourceManager.GetString(StringTable3.Get(160050), resourceCulture);
            }
        }
        
        internal static string CommPrefMarketingTopicReceiveAllSwitch {
            get {
                return ResourceManager.GetString(StringTable3.Get(160007), resourceCulture);
            }
        }
        
        internal static string CommPrefMarketingTopicsHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(159992), resourceCulture);
            }
        }
        
        internal static string CommPrefMarketingTopicsHeaderDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(159962), resourceCulture);
            }
        }
        
        internal static string CommPrefMarketingFooter {
            get {
                return ResourceManager.GetString(StringTable3.Get(159921), resourceCulture);
            }
        }
        
        internal static string CommPrefEssentialTopicsHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(159897), resourceCulture);
            }
        }
        
        internal static string CommPrefOtherTopicsHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(159867), resourceCulture);
            }
        }
        
        internal static string CommPrefOptOutHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(159809), resourceCulture);
            }
        }
        
        internal static string CommPrefOptOutDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(159828), resourceCulture);
            }
        }
        
        internal static string CommPrefOptOutFooter {
            get {
                return ResourceManager.GetString(StringTable3.Get(159794), resourceCulture);
            }
        }
        
        internal static string CommPrefOptOutSwitchLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(159749), resourceCulture);
            }
        }
        
        internal static string CommPrefMethodEmail {
            get {
                return ResourceManager.GetString(StringTable3.Get(160739), resourceCulture);
            }
        }
        
        internal static string CommPrefMethodPostal {
            get {
                return ResourceManager.GetString(StringTable3.Get(160759), resourceCulture);
            }
        }
        
        internal static string CommPrefSeePrefsFor {
            get {
                return ResourceManager.GetString(StringTable3.Get(160730), resourceCulture);
            }
        }
        
        internal static string DeleteAlternateAlertTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(160686), resourceCulture);
            }
        }
        
        internal static string OptOutAlertConfirmationMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(160692), resourceCulture);
            }
        }
        
        internal static string NoPhoneApp {
            get {
                return ResourceManager.GetString(StringTable3.Get(160661), resourceCulture);
            }
        }
        
        internal static string NoEmailApp {
            get {
                return ResourceManager.GetString(StringTable3.Get(160610), resourceCulture);
            }
        }
        
        internal static string CardNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(160639), resourceCulture);
            }
        }
        
        internal static string CardMembersLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(160628), resourceCulture);
            }
        }
        
        internal static string AccessibilityHintExpand {
            get {
                return ResourceManager.GetString(StringTable3.Get(160603), resourceCulture);
            }
        }
        
        internal static string AccessibilityHintCollapse {
            get {
                return ResourceManager.GetString(StringTable3.Get(160547), resourceCulture);
            }
        }
        
        internal static string AccessibilityHintSelect {
            get {
                return ResourceManager.GetString(StringTable3.Get(160521), resourceCulture);
            }
        }
        
        internal static string AccessibilityHintOpen {
            get {
                return ResourceManager.GetString(StringTable3.Get(160529), resourceCulture);
            }
        }
        
        internal static string AndroidAccessibilityHintOpen {
            get {
                return ResourceManager.GetString(StringTable3.Get(160507), resourceCulture);
            }
        }
        
        internal static string DigitalCardInfo {
            get {
                return ResourceManager.GetString(StringTable3.Get(160454), resourceCulture);
            }
        }
        
        internal static string AccessibilityHintDigitalCardNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(160470), resourceCulture);
            }
        }
        
        internal static string DigitalCardInfoMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(160395), resourceCulture);
            }
        }
        
        internal static string AppStoreVersionUpgradeMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(160412), resourceCulture);
            }
        }
        
        internal static string AppStoreVersionUpgradeTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(160382), resourceCulture);
            }
        }
        
        internal static string AppStoreVersionUpgradeConfirm {
            get {
                return ResourceManager.GetString(StringTable3.Get(160346), resourceCulture);
            }
        }
        
        internal static string AppStoreVersionUpgradeCancel {
            get {
                return ResourceManager.GetString(StringTable3.Get(160292), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesHeaderText {
            get {
                return ResourceManager.GetString(StringTable3.Get(160263), resourceCulture);
            }
        }
        
        internal static string NotRightNowButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(161254), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(161268), resourceCulture);
            }
        }
        
        internal static string SwitchTodayButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(161232), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesSubHeaderText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161190), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesYesText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161178), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesNoText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161124), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesFirstItem {
            get {
                return ResourceManager.GetString(StringTable3.Get(161095), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesSecondItem {
            get {
                return ResourceManager.GetString(StringTable3.Get(161063), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesThirdItem {
            get {
                return ResourceManager.GetString(StringTable3.Get(161030), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesSuccessHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(160998), resourceCulture);
            }
        }
        
        internal static string DigitalCardPreferencesSuccessTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(160986), resourceCulture);
            }
        }
        
        internal static string HighValueCustomerText {
            get {
                return ResourceManager.GetString(StringTable3.Get(160959), resourceCulture);
            }
        }
        
        internal static string CorporateMemberText {
            get {
                return ResourceManager.GetString(StringTable3.Get(160897), resourceCulture);
            }
        }
        
        internal static string StandardMemberText {
            get {
                return ResourceManager.GetString(StringTable3.Get(160917), resourceCulture);
            }
        }
        
        internal static string ActionRequired {
            get {
                return ResourceManager.GetString(StringTable3.Get(160890), resourceCulture);
            }
        }
        
        internal static string AccessibilityHintEdit {
            get {
                return ResourceManager.GetString(StringTable3.Get(160843), resourceCulture);
            }
        }
        
        internal static string AddressConfirmHeaderSuffix {
            get {
                return ResourceManager.GetString(StringTable3.Get(160861), resourceCulture);
            }
        }
        
        internal static string AddressOverseasHeaderSuffix {
            get {
                return ResourceManager.GetString(StringTable3.Get(160826), resourceCulture);
            }
        }
        
        internal static string AddressOverseasHeaderPrefix {
            get {
                return ResourceManager.GetString(StringTable3.Get(160774), resourceCulture);
            }
        }
        
        internal static string AddressOverseasInfoLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(161762), resourceCulture);
            }
        }
        
        internal static string AddressOverseasActionLabelPrefix {
            get {
                return ResourceManager.GetString(StringTable3.Get(161737), resourceCulture);
            }
        }
        
        internal static string AddressBouncebackActionLabelSuffix {
            get {
                return ResourceManager.GetString(StringTable3.Get(161704), resourceCulture);
            }
        }
        
        internal static string AddressBouncebackActionLabelPrefix {
            get {
                return ResourceManager.GetString(StringTable3.Get(161677), resourceCulture);
            }
        }
        
        internal static string AccessibleSectionHeader {
            get {
                return ResourceManager.GetString(StringTable3.Get(161634), resourceCulture);
            }
        }
        
        internal static string ContactDetailsNoPhoneText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161610), resourceCulture);
            }
        }
        
        internal static string ContactDetailsNoEmailText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161616), resourceCulture);
            }
        }
        
        internal static string ContactDetailsNoAddressText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161598), resourceCulture);
            }
        }
        
        internal static string PhoneBouncebackText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161562), resourceCulture);
            }
        }
        
        internal static string EmailBouncebackText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161518), resourceCulture);
            }
        }
        
        internal static string ContactAuthorityText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161522), resourceCulture);
            }
        }
        
        internal static string CommsPrefAuthorityText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161477), resourceCulture);
            }
        }
        
        internal static string AuthorityBoldText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161454), resourceCulture);
            }
        }
        
        internal static string POBoxErrorMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(161468), resourceCulture);
            }
        }
        
        internal static string NotificationActionRequired {
            get {
                return ResourceManager.GetString(StringTable3.Get(161410), resourceCulture);
            }
        }
        
        internal static string EssentialCommsFooter {
            get {
                return ResourceManager.GetString(StringTable3.Get(161391), resourceCulture);
            }
        }
        
        internal static string ContactDetailsClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161394), resourceCulture);
            }
        }
        
        internal static string ContactDetailsAccessibleText {
            get {
                return ResourceManager.GetString(StringTable3.Get(161374), resourceCulture);
            }
        }
        
        internal static string CommsErrorTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(161337), resourceCulture);
            }
        }
        
        internal static string CommsErrorMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(161289), resourceCulture);
            }
        }
        
        internal static string EssentialCommsNoOptionLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(161311), resourceCulture);
            }
        }
        
        internal static string AlternatePhoneSmsEnabled {
            get {
                return ResourceManager.GetString(StringTable3.Get(162299), resourceCulture);
            }
        }
        
        internal static string CommsPrefOptOutAccessibilityHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(162242), resourceCulture);
            }
        }
        
        internal static string FileViewerAccessibilityPrompt {
            get {
                return ResourceManager.GetString(StringTable3.Get(162209), resourceCulture);
            }
        }
        
        internal static string HelpDrawerCollapseAccessibilityPrompt {
            get {
                return ResourceManager.GetString(StringTable3.Get(162179), resourceCulture);
            }
        }
        
        internal static string PreviewTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(162149), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(162160), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemSubtitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(162138), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuManageItemSubtitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(162081), resourceCulture);
            }
        }
        
        internal static string PaymentsTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(162050), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemLabelAgentBranch {
            get {
                return ResourceManager.GetString(StringTable3.Get(162076), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemLabelDirectDebit {
            get {
                return ResourceManager.GetString(StringTable3.Get(162035), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemLabelDirectDebitActive {
            get {
                return ResourceManager.GetString(StringTable3.Get(162002), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemLabelDirectDebitInActive {
            get {
                return ResourceManager.GetString(StringTable3.Get(161931), resourceCulture);
            }
        }
        
        internal static string PaymentsMenuItemAccessibilityHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(161890), resourceCulture);
            }
        }
        
        internal static string CardNumberAccessibilityLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(161856), resourceCulture);
            }
        }
    }
}
