namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {
        
        internal static string TouchIdDisabledPinRequired {
            get {
                return ResourceManager.GetString("TouchIdDisabledPinRequired", resourceCulture);
            }
        }
        
        internal static string BiometricIdDisabledPinRequired {
            get {
                return ResourceManager.GetString("BiometricIdDisabledPinRequired", resourceCulture);
            }
        }
        
        internal static string BiometricIdDisabledPinRequiredTitle {
            get {
                return ResourceManager.GetString("BiometricIdDisabledPinRequiredTitle", resourceCulture);
            }
        }
        
        internal static string LockScreenFallbackText {
            get {
                return ResourceManager.GetString("LockScreenFallbackText", resourceCulture);
            }
        }
        
        internal static string TouchIdAuthentication {
            get {
                return ResourceManager.GetString("TouchIdAuthentication", resourceCulture);
            }
        }
        
        internal static string FaceUnlockAuthentication {
            get {
                return ResourceManager.GetString("FaceUnlockAuthentication", resourceCulture);
            }
        }
        
        internal static string OshcIsInpatientErrorText {
            get {
                return ResourceManager.GetString("OshcIsInpatientErrorText", resourceCulture);
            }
        }
        
        internal static string OshcIsAccidentErrorText {
            get {
                return ResourceManager.GetString("OshcIsAccidentErrorText", resourceCulture);
            }
        }
        
        internal static string OshcIsMedicalConsultationErrorText {
            get {
                return ResourceManager.GetString("OshcIsMedicalConsultationErrorText", resourceCulture);
            }
        }
        
        internal static string ClaimsHistoryTitle {
            get {
                return ResourceManager.GetString("ClaimsHistoryTitle", resourceCulture);
            }
        }
        
        internal static string TimeSpanJustNow {
            get {
                return ResourceManager.GetString("TimeSpanJustNow", resourceCulture);
            }
        }
        
        internal static string TimeSpanOneMinuteAgo {
            get {
                return ResourceManager.GetString("TimeSpanOneMinuteAgo", resourceCulture);
            }
        }
        
        internal static string TimeSpanMinutesAgo {
            get {
                return ResourceManager.GetString("TimeSpanMinutesAgo", resourceCulture);
            }
        }
        
        internal static string TimeSpanOneHourAgo {
            get {
                return ResourceManager.GetString("TimeSpanOneHourAgo", resourceCulture);
            }
        }
        
        internal static string TimeSpanHoursAgo {
            get {
                return ResourceManager.GetString("TimeSpanHoursAgo", resourceCulture);
            }
        }
        
        internal static string TimeSpanYesterday {
            get {
                return ResourceManager.GetString("TimeSpanYesterday", resourceCulture);
            }
        }
        
        internal static string TimeSpanDaysAgo {
            get {
                return ResourceManager.GetString("TimeSpanDaysAgo", resourceCulture);
            }
        }
        
        internal static string TimeSpanOneWeekAgo {
            get {
                return ResourceManager.GetString("TimeSpanOneWeekAgo", resourceCulture);
            }
        }
        
        internal static string TimeSpanWeeksAgo {
            get {
                return ResourceManager.GetString("TimeSpanWeeksAgo", resourceCulture);
            }
        }
        
        internal static string ClaimsHistoryMemberSelectionLabel {
            get {
                return ResourceManager.GetString("ClaimsHistoryMemberSelectionLabel", resourceCulture);
            }
        }
        
        internal static string ClaimsHistoryMemberAccessibleSelectionLabel {
            get {
                return ResourceManager.GetString("ClaimsHistoryMemberAccessibleSelectionLabel", resourceCulture);
            }
        }
        
        internal static string ClaimsHistoryMemberAccessibleSelectionHint {
            get {
                return ResourceManager.GetString("ClaimsHistoryMemberAccessibleSelectionHint", resourceCulture);
            }
        }
        
        internal static string ClaimHistoryPending {
            get {
                return ResourceManager.GetString("ClaimHistoryPending", resourceCulture);
            }
        }
        
        internal static string ClaimSubmitting {
            get {
                return ResourceManager.GetString("ClaimSubmitting", resourceCulture);
            }
        }
        
        internal static string ClaimCancelled {
            get {
                return ResourceManager.GetString("ClaimCancelled", resourceCulture);
            }
        }
        
        internal static string ClaimFailed {
            get {
                return ResourceManager.GetString("ClaimFailed", resourceCulture);
            }
        }
        
        internal static string ClaimHistoryActionRequired {
            get {
                return ResourceManager.GetString("ClaimHistoryActionRequired", resourceCulture);
            }
        }
        
        internal static string ClaimHistoryReceiptsReceived {
            get {
                return ResourceManager.GetString("ClaimHistoryReceiptsReceived", resourceCulture);
            }
        }
        
        internal static string DoneButton {
            get {
                return ResourceManager.GetString("DoneButton", resourceCulture);
            }
        }
        
        internal static string ClaimsHistoryNewClaim {
            get {
                return ResourceManager.GetString("ClaimsHistoryNewClaim", resourceCulture);
            }
        }
        
        internal static string AttachFromGallery {
            get {
                return ResourceManager.GetString("AttachFromGallery", resourceCulture);
            }
        }
        
        internal static string AttachFromCamera {
            get {
                return ResourceManager.GetString("AttachFromCamera", resourceCulture);
            }
        }
        
        internal static string Storage {
            get {
                return ResourceManager.GetString("Storage", resourceCulture);
            }
        }
        
        internal static string ChangePinSubText {
            get {
                return ResourceManager.GetString("ChangePinSubText", resourceCulture);
            }
        }
        
        internal static string ContactBravavelDirections {
            get {
                return ResourceManager.GetString("ContactBravavelDirections", resourceCulture);
            }
        }
        
        internal static string ContactBravavelOpenMapsAccessibility {
            get {
                return ResourceManager.GetString("ContactBravavelOpenMapsAccessibility", resourceCulture);
            }
        }
        
        internal static string ContactBravavelAddress {
            get {
                return ResourceManager.GetString("ContactBravavelAddress", resourceCulture);
            }
        }
        
        internal static string ContactBravavelWebsite {
            get {
                return ResourceManager.GetString("ContactBravavelWebsite", resourceCulture);
            }
        }
        
        internal static string HomeButton {
            get {
                return ResourceManager.GetString("HomeButton", resourceCulture);
            }
        }
        
        internal static string SettingsUnsavedPrompt {
            get {
                return ResourceManager.GetString("SettingsUnsavedPrompt", resourceCulture);
            }
        }
        
        internal static string SettingsUnsavedTitle {
            get {
                return ResourceManager.GetString("SettingsUnsavedTitle", resourceCulture);
            }
        }
        
        internal static string FamilyTypeDisplayTextSingle {
            get {
                return ResourceManager.GetString("FamilyTypeDisplayTextSingle", resourceCulture);
            }
        }
        
        internal static string FamilyTypeDisplayTextCouple {
            get {
                return ResourceManager.GetString("FamilyTypeDisplayTextCouple", resourceCulture);
            }
        }
        
        internal static string FamilyTypeDisplayTextFamily {
            get {
                return ResourceManager.GetString("FamilyTypeDisplayTextFamily", resourceCulture);
            }
        }
        
        internal static string FamilyTypeDisplayTextSingleParent {
            get {
                return ResourceManager.GetString("FamilyTypeDisplayTextSingleParent", resourceCulture);
            }
        }
        
        internal static string FamilyTypeDisplayTextFamilyPlus {
            get {
                return ResourceManager.GetString("FamilyTypeDisplayTextFamilyPlus", resourceCulture);
            }
        }
        
        internal static string FamilyTypeDisplayTextSingleParentPlus {
            get {
                return ResourceManager.GetString("FamilyTypeDisplayTextSingleParentPlus", resourceCulture);
            }
        }
        
        internal static string ClaimMaxItemErrorMessage {
            get {
                return ResourceManager.GetString("ClaimMaxItemErrorMessage", resourceCulture);
            }
        }
        
        internal static string LoadingModalitiesErrorMessage {
            get {
                return ResourceManager.GetString("LoadingModalitiesErrorMessage", resourceCulture);
            }
        }
        
        internal static string NoOLAMembershipAddressText {
            get {
                return ResourceManager.GetString("NoOLAMembershipAddressText", resourceCulture);
            }
        }
        
        internal static string ClaimTypeExtras {
            get {
                return ResourceManager.GetString("ClaimTypeExtras", resourceCulture);
            }
        }
        
        internal static string ClaimTypeMedical {
            get {
                return ResourceManager.GetString("ClaimTypeMedical", resourceCulture);
            }
        }
        
        internal static string ClaimTypeHospital {
            get {
                return ResourceManager.GetString("ClaimTypeHospital", resourceCulture);
            }
        }
        
        internal static string ClaimTypeUnknown {
            get {
                return ResourceManager.GetString("ClaimTypeUnknown", resourceCulture);
            }
        }
        
        internal static string FindProviderSuburbPlaceholderText {
            get {
                return ResourceManager.GetString("FindProviderSuburbPlaceholderText", resourceCulture);
            }
        }
        
        internal static string ProviderDetailsAway {
            get {
                return ResourceManager.GetString("ProviderDetailsAway", resourceCulture);
            }
        }
        
        internal static string NumberOfProviders {
            get {
                return ResourceManager.GetString("NumberOfProviders", resourceCulture);
            }
        }
        
        internal static string OneProvider {
            get {
                return ResourceManager.GetString("OneProvider", resourceCulture);
            }
        }
        
        internal static string ShowingNumberOfProviders {
            get {
                return ResourceManager.GetString("ShowingNumberOfProviders", resourceCulture);
            }
        }
        
        internal static string ShowingOneProvider {
            get {
                return ResourceManager.GetString("ShowingOneProvider", resourceCulture);
            }
        }
        
        internal static string ShowListButton {
            get {
                return ResourceManager.GetString("ShowListButton", resourceCulture);
            }
        }
        
        internal static string ProviderDetailsWhatToAskButton {
            get {
                return ResourceManager.GetString("ProviderDetailsWhatToAskButton", resourceCulture);
            }
        }
        
        internal static string ProviderDetailsDetailsButton {
            get {
                return ResourceManager.GetString("ProviderDetailsDetailsButton", resourceCulture);
            }
        }
        
        internal static string NoProvidersFoundText {
            get {
                return ResourceManager.GetString("NoProvidersFoundText", resourceCulture);
            }
        }
        
        internal static string DuplicateForBenefitPaidErrorMessage {
            get {
                return ResourceManager.GetString("DuplicateForBenefitPaidErrorMessage", resourceCulture);
            }
        }
        
        internal static string DuplicateForAssessmentRequired {
            get {
                return ResourceManager.GetString("DuplicateForAssessmentRequired", resourceCulture);
            }
        }
        
        internal static string DuplicateForRecieptRequiredErrorMessage {
            get {
                return ResourceManager.GetString("DuplicateForRecieptRequiredErrorMessage", resourceCulture);
            }
        }
        
        internal static string ValidCharsForSuburb {
            get {
                return ResourceManager.GetString("ValidCharsForSuburb", resourceCulture);
            }
        }
        
        internal static string ValidCharsForAddress {
            get {
                return ResourceManager.GetString("ValidCharsForAddress", resourceCulture);
            }
        }
        
        internal static string PhoneNumberInvalidAny {
            get {
                return ResourceManager.GetString("PhoneNumberInvalidAny", resourceCulture);
            }
        }
        
        internal static string ExtrasClaimPaidWebDescriptionLabel {
            get {
                return ResourceManager.GetString("ExtrasClaimPaidWebDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasClaimPaidOtherChannelDescriptionLabel {
            get {
                return ResourceManager.GetString("ExtrasClaimPaidOtherChannelDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string TimeSpanToday {
            get {
                return ResourceManager.GetString("TimeSpanToday", resourceCulture);
            }
        }
        
        internal static string DuplicateForAssessmentRequiredTitle {
            get {
                return ResourceManager.GetString("DuplicateForAssessmentRequiredTitle", resourceCulture);
            }
        }
        
        internal static string DuplicateForBenefitPaidErrorTitle {
            get {
                return ResourceManager.GetString("DuplicateForBenefitPaidErrorTitle", resourceCulture);
            }
        }
        
        internal static string AppVersionNotSupportedTitle {
            get {
                return ResourceManager.GetString("AppVersionNotSupportedTitle", resourceCulture);
            }
        }
        
        internal static string AppVersionNotSupportedMessage {
            get {
                return ResourceManager.GetString("AppVersionNotSupportedMessage", resourceCulture);
            }
        }
        
        internal static string AppVersionNotSupportedUpgradeButton {
            get {
                return ResourceManager.GetString("AppVersionNotSupportedUpgradeButton", resourceCulture);
            }
        }
        
        internal static string DuplicateForRecieptRequiredErrorTitle {
            get {
                return ResourceManager.GetString("DuplicateForRecieptRequiredErrorTitle", resourceCulture);
            }
        }
        
        internal static string UnsavedContactChangesMessage {
            get {
                return ResourceManager.GetString("UnsavedContactChangesMessage", resourceCulture);
            }
        }
        
        internal static string FailedTosavedContactChangesTitle {
            get {
                return ResourceManager.GetString("FailedTosavedContactChangesTitle", resourceCulture);
            }
        }
        
        internal static string FailedTosavedContactChangesMessage {
            get {
                return ResourceManager.GetString("FailedTosavedContactChangesMessage", resourceCulture);
            }
        }
        
        internal static string OnboardingStart {
            get {
                return ResourceManager.GetString("OnboardingStart", resourceCulture);
            }
        }
        
        internal static string OnboardingStep1Welcome {
            get {
                return ResourceManager.GetString("OnboardingStep1Welcome", resourceCulture);
            }
        }
        
        internal static string OnboardingStep1AppName {
            get {
                return ResourceManager.GetString("OnboardingStep1AppName", resourceCulture);
            }
        }
        
        internal static string OnboardingStep1Message {
            get {
                return ResourceManager.GetString("OnboardingStep1Message", resourceCulture);
            }
        }
        
        internal static string OnboardingStep2Title {
            get {
                return ResourceManager.GetString("OnboardingStep2Title", resourceCulture);
            }
        }
        
        internal static string OnboardingStep2MessageIos {
            get {
                return ResourceManager.GetString("OnboardingStep2MessageIos", resourceCulture);
            }
        }
        
        internal static string OnboardingStep2MessageIPhoneX {
            get {
                return ResourceManager.GetString("OnboardingStep2MessageIPhoneX", resourceCulture);
            }
        }
        
        internal static string OnboardingStep2MessageAndroid {
            get {
                return ResourceManager.GetString("OnboardingStep2MessageAndroid", resourceCulture);
            }
        }
        
        internal static string OnboardingStep2MessageFaceId {
            get {
                return ResourceManager.GetString("OnboardingStep2MessageFaceId", resourceCulture);
            }
        }
        
        internal static string OnboardingStep3Title {
            get {
                return ResourceManager.GetString("OnboardingStep3Title", resourceCulture);
            }
        }
        
        internal static string OnboardingStep3Message {
            get {
                return ResourceManager.GetString("OnboardingStep3Message", resourceCulture);
            }
        }
        
        internal static string OnboardingStep4Title {
            get {
                return ResourceManager.GetString("OnboardingStep4Title", resourceCulture);
            }
        }
        
        internal static string OnboardingStep4Message {
            get {
                return ResourceManager.GetString("OnboardingStep4Message", resourceCulture);
            }
        }
        
        internal static string OnboardingStep5Title {
            get {
                return ResourceManager.GetString("OnboardingStep5Title", resourceCulture);
            }
        }
        
        internal static string OnboardingStep5Message {
            get {
                return ResourceManager.GetString("OnboardingStep5Message", resourceCulture);
            }
        }
        
        internal static string OnboardingStep6Title {
            get {
                return ResourceManager.GetString("OnboardingStep6Title", resourceCulture);
            }
        }
        
        internal static string OnboardingStep6Message {
            get {
                return ResourceManager.GetString("OnboardingStep6Message", resourceCulture);
            }
        }
        
        internal static string CeasedMemberLogout {
            get {
                return ResourceManager.GetString("CeasedMemberLogout", resourceCulture);
            }
        }
        
        internal static string Dismiss {
            get {
                return ResourceManager.GetString("Dismiss", resourceCulture);
            }
        }
        
        internal static string ExtrasOverviewCaption {
            get {
                return ResourceManager.GetString("ExtrasOverviewCaption", resourceCulture);
            }
        }
        
        internal static string ExtrasDetailCaption {
            get {
                return ResourceManager.GetString("ExtrasDetailCaption", resourceCulture);
            }
        }
        
        internal static string ExtrasUsageLabel {
            get {
                return ResourceManager.GetString("ExtrasUsageLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasUsageForLabel {
            get {
                return ResourceManager.GetString("ExtrasUsageForLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasRemaining {
            get {
                return ResourceManager.GetString("ExtrasRemaining", resourceCulture);
            }
        }
        
        internal static string ExtrasUsed {
            get {
                return ResourceManager.GetString("ExtrasUsed", resourceCulture);
            }
        }
        
        internal static string ExtrasDateHeader {
            get {
                return ResourceManager.GetString("ExtrasDateHeader", resourceCulture);
            }
        }
        
        internal static string ExtrasProviderHeader {
            get {
                return ResourceManager.GetString("ExtrasProviderHeader", resourceCulture);
            }
        }
        
        internal static string ExtrasBenefitHeader {
            get {
                return ResourceManager.GetString("ExtrasBenefitHeader", resourceCulture);
            }
        }
        
        internal static string ExtrasUnlimitedLabel {
            get {
                return ResourceManager.GetString("ExtrasUnlimitedLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasWaitingPeriodLabel {
            get {
                return ResourceManager.GetString("ExtrasWaitingPeriodLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasRemainingLabel {
            get {
                return ResourceManager.GetString("ExtrasRemainingLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasCircularProgressNoLimit {
            get {
                return ResourceManager.GetString("ExtrasCircularProgressNoLimit", resourceCulture);
            }
        }
        
        internal static string ExtrasCircularProgressWithLimit {
            get {
                return ResourceManager.GetString("ExtrasCircularProgressWithLimit", resourceCulture);
            }
        }
        
        internal static string ExtrasLimitUnit {
            get {
                return ResourceManager.GetString("ExtrasLimitUnit", resourceCulture);
            }
        }
        
        internal static string ExtrasOpticalMemberFirst {
            get {
                return ResourceManager.GetString("ExtrasOpticalMemberFirst", resourceCulture);
            }
        }
        
        internal static string ExtrasOpticalOtherProvider {
            get {
                return ResourceManager.GetString("ExtrasOpticalOtherProvider", resourceCulture);
            }
        }
        
        internal static string ExtrasOpticalOr {
            get {
                return ResourceManager.GetString("ExtrasOpticalOr", resourceCulture);
            }
        }
        
        internal static string ManageCoverPageTitle {
            get {
                return ResourceManager.GetString("ManageCoverPageTitle", resourceCulture);
            }
        }
        
        internal static string ManageCoverPageInfoSectionTitle {
            get {
                return ResourceManager.GetString("ManageCoverPageInfoSectionTitle", resourceCulture);
            }
        }
        
        internal static string ManageCoverPageAccountSectionTitle {
            get {
                return ResourceManager.GetString("ManageCoverPageAccountSectionTitle", resourceCulture);
            }
        }
        
        internal static string ManageCoverPageCoverSectionTitle {
            get {
                return ResourceManager.GetString("ManageCoverPageCoverSectionTitle", resourceCulture);
            }
        }
        
        internal static string ManageCoverPagePaymentSectionTitle {
            get {
                return ResourceManager.GetString("ManageCoverPagePaymentSectionTitle", resourceCulture);
            }
        }
        
        internal static string ManageCoverPageInboxSectionTitle {
            get {
                return ResourceManager.GetString("ManageCoverPageInboxSectionTitle", resourceCulture);
            }
        }
        
        internal static string ManageCoverPageEstimatesSectionTitle {
            get {
                return ResourceManager.GetString("ManageCoverPageEstimatesSectionTitle", resourceCulture);
            }
        }
        
        internal static string ExtrasUsageOverviewTabName {
            get {
                return ResourceManager.GetString("ExtrasUsageOverviewTabName", resourceCulture);
            }
        }
        
        internal static string ExtrasUsageDetailTabName {
            get {
                return ResourceManager.GetString("ExtrasUsageDetailTabName", resourceCulture);
            }
        }
        
        internal static string ExtrasUsageChartDescription {
            get {
                return ResourceManager.GetString("ExtrasUsageChartDescription", resourceCulture);
            }
        }
        
        internal static string ExtrasBenefitRemainingLabel {
            get {
                return ResourceManager.GetString("ExtrasBenefitRemainingLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasTotalBenefitLabel {
            get {
                return ResourceManager.GetString("ExtrasTotalBenefitLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasBenefitUsedLabel {
            get {
                return ResourceManager.GetString("ExtrasBenefitUsedLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasUnlimitedUsageLabel {
            get {
                return ResourceManager.GetString("ExtrasUnlimitedUsageLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasNoAnnualMaxLimitLabel {
            get {
                return ResourceManager.GetString("ExtrasNoAnnualMaxLimitLabel", resourceCulture);
            }
        }
        
        internal static string ExtrasMembershipLimitInfo {
            get {
                return ResourceManager.GetString("ExtrasMembershipLimitInfo", resourceCulture);
            }
        }
        
        internal static string ExtrasUnlimitedUsage {
            get {
                return ResourceManager.GetString("ExtrasUnlimitedUsage", resourceCulture);
            }
        }
        
        internal static string ExtrasGetEstimates {
            get {
                return ResourceManager.GetString("ExtrasGetEstimates", resourceCulture);
            }
        }
        
        internal static string ExtrasGetMakeClaim {
            get {
                return ResourceManager.GetString("ExtrasGetMakeClaim", resourceCulture);
            }
        }
        
        internal static string ExtrasAboutTitle {
            get {
                return ResourceManager.GetString("ExtrasAboutTitle", resourceCulture);
            }
        }
        
        internal static string SettingsButton {
            get {
                return ResourceManager.GetString("SettingsButton", resourceCulture);
            }
        }
        
        internal static string ChangeStorageSettingsMessage {
            get {
                return ResourceManager.GetString("ChangeStorageSettingsMessage", resourceCulture);
            }
        }
        
        internal static string ChangeStorageAndCameraSettingsMessage {
            get {
                return ResourceManager.GetString("ChangeStorageAndCameraSettingsMessage", resourceCulture);
            }
        }
        
        internal static string ChangeCameraSettingsMessage {
            get {
                return ResourceManager.GetString("ChangeCameraSettingsMessage", resourceCulture);
            }
        }
        
        internal static string ChangePhotosSettingsMessage {
            get {
                return ResourceManager.GetString("ChangePhotosSettingsMessage", resourceCulture);
            }
        }
        
        internal static string RestrictedAccessMessage {
            get {
                return ResourceManager.GetString("RestrictedAccessMessage", resourceCulture);
            }
        }
        
        internal static string SettingsLicencesButton {
            get {
                return ResourceManager.GetString("SettingsLicencesButton", resourceCulture);
            }
        }
        
        internal static string UnsavedContactChangesTitle {
            get {
                return ResourceManager.GetString("UnsavedContactChangesTitle", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionChiropracticOsteopathy {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionChiropracticOsteopathy", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionDentalGeneral {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionDentalGeneral", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionDentalMajor {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionDentalMajor", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionDentalOrthodontics {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionDentalOrthodontics", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionDietaryTier1 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionDietaryTier1", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionDietaryTier2 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionDietaryTier2", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionOpticalTier1 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionOpticalTier1", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionOpticalTier2 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionOpticalTier2", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionOtherEye {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionOtherEye", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionOtherOccupationalTherapy {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionOtherOccupationalTherapy", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionOtherSpeechTherapy {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionOtherSpeechTherapy", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionphPhysiotherapyChiropractor {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionphPhysiotherapyChiropractor", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionPhysiotherapyTier1 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionPhysiotherapyTier1", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionPhysiotherapyTier2 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionPhysiotherapyTier2", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionPodiatryTier1 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionPodiatryTier1", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionPodiatryTier2 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionPodiatryTier2", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionPsychologyTier1 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionPsychologyTier1", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionPsychologyTier2 {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionPsychologyTier2", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionChiropractic {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionChiropractic", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionDental {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionDental", resourceCulture);
            }
        }
        
        internal static string ExtrasServiceDescriptionNaturalTherapies {
            get {
                return ResourceManager.GetString("ExtrasServiceDescriptionNaturalTherapies", resourceCulture);
            }
        }
        
        internal static string CombinedLimitMessage {
            get {
                return ResourceManager.GetString("CombinedLimitMessage", resourceCulture);
            }
        }
        
        internal static string LimitsMessageProductsheet {
            get {
                return ResourceManager.GetString("LimitsMessageProductsheet", resourceCulture);
            }
        }
        
        internal static string LifetimeLimitMessage {
            get {
                return ResourceManager.GetString("LifetimeLimitMessage", resourceCulture);
            }
        }
        
        internal static string MembershipLimitMessage {
            get {
                return ResourceManager.GetString("MembershipLimitMessage", resourceCulture);
            }
        }
    }
}
