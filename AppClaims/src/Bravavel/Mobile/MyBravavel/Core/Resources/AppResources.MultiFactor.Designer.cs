namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {
        
        internal static string TreatmentCancelAction {
            get {
                return ResourceManager.GetString("TreatmentCancelAction", resourceCulture);
            }
        }
        
        internal static string TreatmentDeleteDialogTitle {
            get {
                return ResourceManager.GetString("TreatmentDeleteDialogTitle", resourceCulture);
            }
        }
        
        internal static string TreatmentDeleteConfirmButtonTitle {
            get {
                return ResourceManager.GetString("TreatmentDeleteConfirmButtonTitle", resourceCulture);
            }
        }
        
        internal static string ClaimScreenSaveItemButton {
            get {
                return ResourceManager.GetString("ClaimScreenSaveItemButton", resourceCulture);
            }
        }
        
        internal static string ClaimScreenCancelItemButton {
            get {
                return ResourceManager.GetString("ClaimScreenCancelItemButton", resourceCulture);
            }
        }
        
        internal static string ClaimScreenTreatmentItemAdded {
            get {
                return ResourceManager.GetString("ClaimScreenTreatmentItemAdded", resourceCulture);
            }
        }
        
        internal static string ClaimScreenTreatmentItemDeleted {
            get {
                return ResourceManager.GetString("ClaimScreenTreatmentItemDeleted", resourceCulture);
            }
        }
        
        internal static string ClaimScreenTreatmentItemUpdated {
            get {
                return ResourceManager.GetString("ClaimScreenTreatmentItemUpdated", resourceCulture);
            }
        }
        
        internal static string ClaimScreenTreatmentDiscardChangesTitle {
            get {
                return ResourceManager.GetString("ClaimScreenTreatmentDiscardChangesTitle", resourceCulture);
            }
        }
        
        internal static string ClaimScreenTreatmentDiscardChangesMessage {
            get {
                return ResourceManager.GetString("ClaimScreenTreatmentDiscardChangesMessage", resourceCulture);
            }
        }
        
        internal static string ClaimScreenTreatmentDiscardChangesButton {
            get {
                return ResourceManager.GetString("ClaimScreenTreatmentDiscardChangesButton", resourceCulture);
            }
        }
        
        internal static string DuplicateItemsTitle {
            get {
                return ResourceManager.GetString("DuplicateItemsTitle", resourceCulture);
            }
        }
        
        internal static string DuplicateItemsMessage {
            get {
                return ResourceManager.GetString("DuplicateItemsMessage", resourceCulture);
            }
        }
        
        internal static string AreThereMoreItemsMessageTitle {
            get {
                return ResourceManager.GetString("AreThereMoreItemsMessageTitle", resourceCulture);
            }
        }
        
        internal static string AreThereMoreItemsMessageBody {
            get {
                return ResourceManager.GetString("AreThereMoreItemsMessageBody", resourceCulture);
            }
        }
        
        internal static string AreThereMoreItemsMessagePositiveButtonText {
            get {
                return ResourceManager.GetString("AreThereMoreItemsMessagePositiveButtonText", resourceCulture);
            }
        }
        
        internal static string AreThereMoreItemsMessageCancelButtonText {
            get {
                return ResourceManager.GetString("AreThereMoreItemsMessageCancelButtonText", resourceCulture);
            }
        }
        
        internal static string ClaimScreenNoItemsDescription {
            get {
                return ResourceManager.GetString("ClaimScreenNoItemsDescription", resourceCulture);
            }
        }
        
        internal static string EditTreatmentTitle {
            get {
                return ResourceManager.GetString("EditTreatmentTitle", resourceCulture);
            }
        }
        
        internal static string PaymentCardVisaLabel {
            get {
                return ResourceManager.GetString("PaymentCardVisaLabel", resourceCulture);
            }
        }
        
        internal static string CardVerificationExpiredTitle {
            get {
                return ResourceManager.GetString("CardVerificationExpiredTitle", resourceCulture);
            }
        }
        
        internal static string CardVerificationExpiredContent {
            get {
                return ResourceManager.GetString("CardVerificationExpiredContent", resourceCulture);
            }
        }
        
        internal static string PendingPaymentBannerTitle {
            get {
                return ResourceManager.GetString("PendingPaymentBannerTitle", resourceCulture);
            }
        }
        
        internal static string PendingPaymentBannerDescription {
            get {
                return ResourceManager.GetString("PendingPaymentBannerDescription", resourceCulture);
            }
        }
        
        internal static string PendingPaymentDialogTitle {
            get {
                return ResourceManager.GetString("PendingPaymentDialogTitle", resourceCulture);
            }
        }
        
        internal static string PendingPaymentDialogDescription {
            get {
                return ResourceManager.GetString("PendingPaymentDialogDescription", resourceCulture);
            }
        }
        
        internal static string ClaimScreenValidProviderPharmacyNameRequired {
            get {
                return ResourceManager.GetString("ClaimScreenValidProviderPharmacyNameRequired", resourceCulture);
            }
        }
        
        internal static string ClaimSelectProviderTitle {
            get {
                return ResourceManager.GetString("ClaimSelectProviderTitle", resourceCulture);
            }
        }
        
        internal static string PharmacyUnableToFindText {
            get {
                return ResourceManager.GetString("PharmacyUnableToFindText", resourceCulture);
            }
        }
        
        internal static string PharmacyUnableToFindSubText {
            get {
                return ResourceManager.GetString("PharmacyUnableToFindSubText", resourceCulture);
            }
        }
        
        internal static string PharmacySearchHeader {
            get {
                return ResourceManager.GetString("PharmacySearchHeader", resourceCulture);
            }
        }
        
        internal static string ClaimPharmacySearchProvidersNoSearchResults {
            get {
                return ResourceManager.GetString("ClaimPharmacySearchProvidersNoSearchResults", resourceCulture);
            }
        }
        
        internal static string PharmacyClaimScreenProviderPharmacyLabel {
            get {
                return ResourceManager.GetString("PharmacyClaimScreenProviderPharmacyLabel", resourceCulture);
            }
        }
        
        internal static string PharmacyClaimScreenProviderGPLabel {
            get {
                return ResourceManager.GetString("PharmacyClaimScreenProviderGPLabel", resourceCulture);
            }
        }
        
        internal static string PharmacyClaimScreenStep1Header {
            get {
                return ResourceManager.GetString("PharmacyClaimScreenStep1Header", resourceCulture);
            }
        }
        
        internal static string PharmacyClaimScreenAddListItemNumber {
            get {
                return ResourceManager.GetString("PharmacyClaimScreenAddListItemNumber", resourceCulture);
            }
        }
        
        internal static string SelectProviderByPharmacyTabTitle {
            get {
                return ResourceManager.GetString("SelectProviderByPharmacyTabTitle", resourceCulture);
            }
        }
        
        internal static string SelectProviderByGPTabTitle {
            get {
                return ResourceManager.GetString("SelectProviderByGPTabTitle", resourceCulture);
            }
        }
        
        internal static string PharmacyAddEditItemHeader {
            get {
                return ResourceManager.GetString("PharmacyAddEditItemHeader", resourceCulture);
            }
        }
        
        internal static string PharmacyAddEditItemCoPaymentRetailButton {
            get {
                return ResourceManager.GetString("PharmacyAddEditItemCoPaymentRetailButton", resourceCulture);
            }
        }
        
        internal static string PharmacyAddEditItemCoPaymentOvcButton {
            get {
                return ResourceManager.GetString("PharmacyAddEditItemCoPaymentOvcButton", resourceCulture);
            }
        }
        
        internal static string PharmacyItemName {
            get {
                return ResourceManager.GetString("PharmacyItemName", resourceCulture);
            }
        }
        
        internal static string PharmacyItemsNoResultsFoundSuggestions {
            get {
                return ResourceManager.GetString("PharmacyItemsNoResultsFoundSuggestions", resourceCulture);
            }
        }
        
        internal static string PharmacyItemsNoResultsFound {
            get {
                return ResourceManager.GetString("PharmacyItemsNoResultsFound", resourceCulture);
            }
        }
        
        internal static string PharmacyItemPrescriptionOnlyValidationError {
            get {
                return ResourceManager.GetString("PharmacyItemPrescriptionOnlyValidationError", resourceCulture);
            }
        }
        
        internal static string PharmacyItemInExclusionListValidationError {
            get {
                return ResourceManager.GetString("PharmacyItemInExclusionListValidationError", resourceCulture);
            }
        }
        
        internal static string PharmacyItemNotApprovedValidationError {
            get {
                return ResourceManager.GetString("PharmacyItemNotApprovedValidationError", resourceCulture);
            }
        }
        
        internal static string PharmacyItemInpatientOnlyDrugValidationError {
            get {
                return ResourceManager.GetString("PharmacyItemInpatientOnlyDrugValidationError", resourceCulture);
            }
        }
        
        internal static string PharmacyItemFemaleOnlyDrugValidationError {
            get {
                return ResourceManager.GetString("PharmacyItemFemaleOnlyDrugValidationError", resourceCulture);
            }
        }
        
        internal static string PharmacyItemMaleOnlyDrugValidationError {
            get {
                return ResourceManager.GetString("PharmacyItemMaleOnlyDrugValidationError", resourceCulture);
            }
        }
        
        internal static string PharmacyGpProvider {
            get {
                return ResourceManager.GetString("PharmacyGpProvider", resourceCulture);
            }
        }
        
        internal static string PharmacyPharmacyProvider {
            get {
                return ResourceManager.GetString("PharmacyPharmacyProvider", resourceCulture);
            }
        }
        
        internal static string PharmacyAddressLabel {
            get {
                return ResourceManager.GetString("PharmacyAddressLabel", resourceCulture);
            }
        }
        
        internal static string ClaimScreenAddTreatmentDateErrors {
            get {
                return ResourceManager.GetString("ClaimScreenAddTreatmentDateErrors", resourceCulture);
            }
        }
        
        internal static string PopupExclusionsTitle {
            get {
                return ResourceManager.GetString("PopupExclusionsTitle", resourceCulture);
            }
        }
        
        internal static string PopupCopaymentTitle {
            get {
                return ResourceManager.GetString("PopupCopaymentTitle", resourceCulture);
            }
        }
        
        internal static string TreatmentCostLessThanCoPaymentError {
            get {
                return ResourceManager.GetString("TreatmentCostLessThanCoPaymentError", resourceCulture);
            }
        }
        
        internal static string TreatmentCostLessThanCoOvcPaymentError {
            get {
                return ResourceManager.GetString("TreatmentCostLessThanCoOvcPaymentError", resourceCulture);
            }
        }
        
        internal static string PharmacyItemCostMaxPaymentError {
            get {
                return ResourceManager.GetString("PharmacyItemCostMaxPaymentError", resourceCulture);
            }
        }
        
        internal static string PharmacyGpProviderUnsubmitted {
            get {
                return ResourceManager.GetString("PharmacyGpProviderUnsubmitted", resourceCulture);
            }
        }
        
        internal static string InboxItemTypeOther {
            get {
                return ResourceManager.GetString("InboxItemTypeOther", resourceCulture);
            }
        }
        
        internal static string AccountIssueTitleLabel {
            get {
                return ResourceManager.GetString("AccountIssueTitleLabel", resourceCulture);
            }
        }
        
        internal static string AccountIssueBodyLabel {
            get {
                return ResourceManager.GetString("AccountIssueBodyLabel", resourceCulture);
            }
        }
        
        internal static string UnknownFrequencyTitleLabel {
            get {
                return ResourceManager.GetString("UnknownFrequencyTitleLabel", resourceCulture);
            }
        }
        
        internal static string UnknownFrequencyBodyLabel {
            get {
                return ResourceManager.GetString("UnknownFrequencyBodyLabel", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsTitle {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsTitle", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsTopBanner {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsTopBanner", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsNotSet {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsNotSet", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUse {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUse", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseHint {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseHint", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseLearnMore {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseLearnMore", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseLearnMoreHint {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseLearnMoreHint", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseOpenWallet {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseOpenWallet", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseOpenWalletHint {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseOpenWalletHint", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseAddToWallet {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseAddToWallet", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseAddToWalletHint {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseAddToWalletHint", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsDigitalUseDescription {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsDigitalUseDescription", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsPlasticUseDescription {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsPlasticUseDescription", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsPlasticUseSubDescription {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsPlasticUseSubDescription", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsFirstItem {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsFirstItem", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsSecondItem {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsSecondItem", resourceCulture);
            }
        }
        
        internal static string SettingsDigitalCardPrefsThirdItem {
            get {
                return ResourceManager.GetString("SettingsDigitalCardPrefsThirdItem", resourceCulture);
            }
        }
        
        internal static string ClaimScreenClaimItemCannotAddedTitle {
            get {
                return ResourceManager.GetString("ClaimScreenClaimItemCannotAddedTitle", resourceCulture);
            }
        }
        
        internal static string OrthodonticClaimItemNumberValidationError {
            get {
                return ResourceManager.GetString("OrthodonticClaimItemNumberValidationError", resourceCulture);
            }
        }
        
        internal static string ClaimTreatmentItemsMaxReachedTitle {
            get {
                return ResourceManager.GetString("ClaimTreatmentItemsMaxReachedTitle", resourceCulture);
            }
        }
        
        internal static string ClaimTreatmentItemsMaxReachedMessage {
            get {
                return ResourceManager.GetString("ClaimTreatmentItemsMaxReachedMessage", resourceCulture);
            }
        }
        
        internal static string DigitalCardGroupName {
            get {
                return ResourceManager.GetString("DigitalCardGroupName", resourceCulture);
            }
        }
        
        internal static string DigitalCardGroupHealthPointName {
            get {
                return ResourceManager.GetString("DigitalCardGroupHealthPointName", resourceCulture);
            }
        }
        
        internal static string ClaimOrthoTreatmentItemInfo {
            get {
                return ResourceManager.GetString("ClaimOrthoTreatmentItemInfo", resourceCulture);
            }
        }
        
        internal static string InboxUnknownFileTypeMessage {
            get {
                return ResourceManager.GetString("InboxUnknownFileTypeMessage", resourceCulture);
            }
        }
        
        internal static string PaymentGatewayErrorTitle {
            get {
                return ResourceManager.GetString("PaymentGatewayErrorTitle", resourceCulture);
            }
        }
        
        internal static string PaymentGatewayErrorBody {
            get {
                return ResourceManager.GetString("PaymentGatewayErrorBody", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyDefaultSelection {
            get {
                return ResourceManager.GetString("PaymentFrequencyDefaultSelection", resourceCulture);
            }
        }
        
        internal static string MandateChangePasswordButtonText {
            get {
                return ResourceManager.GetString("MandateChangePasswordButtonText", resourceCulture);
            }
        }
        
        internal static string MandateChangePasswordTitle {
            get {
                return ResourceManager.GetString("MandateChangePasswordTitle", resourceCulture);
            }
        }
        
        internal static string MandateChangePasswordDescription {
            get {
                return ResourceManager.GetString("MandateChangePasswordDescription", resourceCulture);
            }
        }
        
        internal static string MandateChangePasswordWebViewTitle {
            get {
                return ResourceManager.GetString("MandateChangePasswordWebViewTitle", resourceCulture);
            }
        }
        
        internal static string EmptyInboxMessage {
            get {
                return ResourceManager.GetString("EmptyInboxMessage", resourceCulture);
            }
        }
        
        internal static string InboxDocumentType {
            get {
                return ResourceManager.GetString("InboxDocumentType", resourceCulture);
            }
        }
        
        internal static string BlueKeySetPinTitle {
            get {
                return ResourceManager.GetString("BlueKeySetPinTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeySetPinSubTitle {
            get {
                return ResourceManager.GetString("BlueKeySetPinSubTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeInviteSentHeader {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeInviteSentHeader", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeTextHint {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeTextHint", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeResendTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeResendTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeResendInfo {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeResendInfo", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeResendInfoClickableText {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeResendInfoClickableText", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthTermsAndConditionInfo {
            get {
                return ResourceManager.GetString("MultiFactorAuthTermsAndConditionInfo", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthTermsAndConditionClickableText {
            get {
                return ResourceManager.GetString("MultiFactorAuthTermsAndConditionClickableText", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthEnterCodeResendBtnText {
            get {
                return ResourceManager.GetString("MultiFactorAuthEnterCodeResendBtnText", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthErrorScreenErrorTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthErrorScreenErrorTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthErrorScreenErrorBody {
            get {
                return ResourceManager.GetString("MultiFactorAuthErrorScreenErrorBody", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthErrorScreenNoEmailTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthErrorScreenNoEmailTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthErrorScreenNoEmailBody {
            get {
                return ResourceManager.GetString("MultiFactorAuthErrorScreenNoEmailBody", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthCodeLengthValidationError {
            get {
                return ResourceManager.GetString("MultiFactorAuthCodeLengthValidationError", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthInvalidCodeMessage {
            get {
                return ResourceManager.GetString("MultiFactorAuthInvalidCodeMessage", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthPleaseContactUsErrorMessageTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthPleaseContactUsErrorMessageTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthCodeExpiredErrorMessageTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthCodeExpiredErrorMessageTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthCodeExpiredErrorMessageBody {
            get {
                return ResourceManager.GetString("MultiFactorAuthCodeExpiredErrorMessageBody", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthInvalidCodeErrorMessageBody {
            get {
                return ResourceManager.GetString("MultiFactorAuthInvalidCodeErrorMessageBody", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthMaxAttemptErrorMessageBody {
            get {
                return ResourceManager.GetString("MultiFactorAuthMaxAttemptErrorMessageBody", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthLogoutTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthLogoutTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthLogoutMessage {
            get {
                return ResourceManager.GetString("MultiFactorAuthLogoutMessage", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthResendDialogTitle {
            get {
                return ResourceManager.GetString("MultiFactorAuthResendDialogTitle", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthResendDialogMessage {
            get {
                return ResourceManager.GetString("MultiFactorAuthResendDialogMessage", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthCeasedAccountMessage {
            get {
                return ResourceManager.GetString("MultiFactorAuthCeasedAccountMessage", resourceCulture);
            }
        }
        
        internal static string MultiFactorAuthSuspendedAccountMessage {
            get {
                return ResourceManager.GetString("MultiFactorAuthSuspendedAccountMessage", resourceCulture);
            }
        }
        
        internal static string ReferringProviderTitle {
            get {
                return ResourceManager.GetString("ReferringProviderTitle", resourceCulture);
            }
        }
        
        internal static string ReferringProviderDetailTitle {
            get {
                return ResourceManager.GetString("ReferringProviderDetailTitle", resourceCulture);
            }
        }
        
        internal static string ReferringProviderSubtitle {
            get {
                return ResourceManager.GetString("ReferringProviderSubtitle", resourceCulture);
            }
        }
        
        internal static string ReferringProviderHelpTitle {
            get {
                return ResourceManager.GetString("ReferringProviderHelpTitle", resourceCulture);
            }
        }
        
        internal static string ReferringProviderHelpMessage {
            get {
                return ResourceManager.GetString("ReferringProviderHelpMessage", resourceCulture);
            }
        }
        
        internal static string ReferringAndSelectedProviderMatchTitle {
            get {
                return ResourceManager.GetString("ReferringAndSelectedProviderMatchTitle", resourceCulture);
            }
        }
        
        internal static string ReferringAndSelectedProviderMatchMessage {
            get {
                return ResourceManager.GetString("ReferringAndSelectedProviderMatchMessage", resourceCulture);
            }
        }
        
        internal static string BlueKeySetPinBiometricMethodText {
            get {
                return ResourceManager.GetString("BlueKeySetPinBiometricMethodText", resourceCulture);
            }
        }
        
        internal static string BlueKeyFingerPrintMethod {
            get {
                return ResourceManager.GetString("BlueKeyFingerPrintMethod", resourceCulture);
            }
        }
        
        internal static string BlueKeyTouchIdMethod {
            get {
                return ResourceManager.GetString("BlueKeyTouchIdMethod", resourceCulture);
            }
        }
        
        internal static string BlueKeyFaceIdMethod {
            get {
                return ResourceManager.GetString("BlueKeyFaceIdMethod", resourceCulture);
            }
        }
        
        internal static string BlueKeyPinLengthFourDigitsError {
            get {
                return ResourceManager.GetString("BlueKeyPinLengthFourDigitsError", resourceCulture);
            }
        }
        
        internal static string BlueKeyPinLengthSixDigitsError {
            get {
                return ResourceManager.GetString("BlueKeyPinLengthSixDigitsError", resourceCulture);
            }
        }
        
        internal static string BlueKeyPolicySelectorTitle {
            get {
                return ResourceManager.GetString("BlueKeyPolicySelectorTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeyCreatePinHeader {
            get {
                return ResourceManager.GetString("BlueKeyCreatePinHeader", resourceCulture);
            }
        }
        
        internal static string BlueKeyCreatePinDescription {
            get {
                return ResourceManager.GetString("BlueKeyCreatePinDescription", resourceCulture);
            }
        }
        
        internal static string BlueKeyFaceIdDescription {
            get {
                return ResourceManager.GetString("BlueKeyFaceIdDescription", resourceCulture);
            }
        }
        
        internal static string BlueKeyGenericErrorTitle {
            get {
                return ResourceManager.GetString("BlueKeyGenericErrorTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeyGenericErrorMessage {
            get {
                return ResourceManager.GetString("BlueKeyGenericErrorMessage", resourceCulture);
            }
        }
        
        internal static string BlueKeyNoActivePoliciesTitle {
            get {
                return ResourceManager.GetString("BlueKeyNoActivePoliciesTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeyNoActivePoliciesScreenTitle {
            get {
                return ResourceManager.GetString("BlueKeyNoActivePoliciesScreenTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeyNoActivePoliciesMessage {
            get {
                return ResourceManager.GetString("BlueKeyNoActivePoliciesMessage", resourceCulture);
            }
        }
        
        internal static string ViewPoliciesTitle {
            get {
                return ResourceManager.GetString("ViewPoliciesTitle", resourceCulture);
            }
        }
        
        internal static string ViewPoliciesHeader {
            get {
                return ResourceManager.GetString("ViewPoliciesHeader", resourceCulture);
            }
        }
        
        internal static string ViewPoliciesMembershipNumber {
            get {
                return ResourceManager.GetString("ViewPoliciesMembershipNumber", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorContactButton {
            get {
                return ResourceManager.GetString("BlueKeyErrorContactButton", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorRetryButton {
            get {
                return ResourceManager.GetString("BlueKeyErrorRetryButton", resourceCulture);
            }
        }
        
        internal static string SignOutPopupTitle {
            get {
                return ResourceManager.GetString("SignOutPopupTitle", resourceCulture);
            }
        }
        
        internal static string SignOutPopupMessage {
            get {
                return ResourceManager.GetString("SignOutPopupMessage", resourceCulture);
            }
        }
        
        internal static string BlueKeyDigitalIdTitle {
            get {
                return ResourceManager.GetString("BlueKeyDigitalIdTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeySomethingWentWrongTitle {
            get {
                return ResourceManager.GetString("BlueKeySomethingWentWrongTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorContactTitle {
            get {
                return ResourceManager.GetString("BlueKeyErrorContactTitle", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorContactHowToReachHeader {
            get {
                return ResourceManager.GetString("BlueKeyErrorContactHowToReachHeader", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorTalkToUsHeader {
            get {
                return ResourceManager.GetString("BlueKeyErrorTalkToUsHeader", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorContactOpeningHours {
            get {
                return ResourceManager.GetString("BlueKeyErrorContactOpeningHours", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorCallAccessibleHint {
            get {
                return ResourceManager.GetString("BlueKeyErrorCallAccessibleHint", resourceCulture);
            }
        }
        
        internal static string BlueKeyErrorOverseasLabel {
            get {
                return ResourceManager.GetString("BlueKeyErrorOverseasLabel", resourceCulture);
            }
        }
        
        internal static string ReviewProviderDetailTitle {
            get {
                return ResourceManager.GetString("ReviewProviderDetailTitle", resourceCulture);
            }
        }
        
        internal static string ReviewReferringProviderTitle {
            get {
                return ResourceManager.GetString("ReviewReferringProviderTitle", resourceCulture);
            }
        }
    }
}
