namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {

        internal static string BankAccountTabTitle {
            get {
                return ResourceManager.GetString("BankAccountTabTitle", resourceCulture);
            }
        }
        
        internal static string CreditCardTabTitle {
            get {
                return ResourceManager.GetString("CreditCardTabTitle", resourceCulture);
            }
        }

        internal static string CardTypeUnknown {
            get {
                return ResourceManager.GetString("CardTypeUnknown", resourceCulture);
            }
        }

        internal static string CardLabelText {
            get {
                return ResourceManager.GetString("CardLabelText", resourceCulture);
            }
        }
        
        internal static string AddCreditCardDetailsText {
            get {
                return ResourceManager.GetString("AddCreditCardDetailsText", resourceCulture);
            }
        }
        
        internal static string UpdateCreditCardAlertTitle {
            get {
                return ResourceManager.GetString("UpdateCreditCardAlertTitle", resourceCulture);
            }
        }
        
        internal static string UpdateCreditCardAlertDescription {
            get {
                return ResourceManager.GetString("UpdateCreditCardAlertDescription", resourceCulture);
            }
        }

        internal static string PaypalTabTitle {
            get {
                return ResourceManager.GetString("PaypalTabTitle", resourceCulture);
            }
        }
        
        internal static string DirectDebitBankAccountNameLabel {
            get {
                return ResourceManager.GetString("DirectDebitBankAccountNameLabel", resourceCulture);
            }
        }
        
        internal static string DirectDebitBankAccountNumberLabel {
            get {
                return ResourceManager.GetString("DirectDebitBankAccountNumberLabel", resourceCulture);
            }
        }
        
        internal static string DirectDebitBsbLabel {
            get {
                return ResourceManager.GetString("DirectDebitBsbLabel", resourceCulture);
            }
        }
        
        internal static string DirectDebitReviewButtonText {
            get {
                return ResourceManager.GetString("DirectDebitReviewButtonText", resourceCulture);
            }
        }
        
        internal static string DirectDebitAccountNameRequiredText {
            get {
                return ResourceManager.GetString("DirectDebitAccountNameRequiredText", resourceCulture);
            }
        }
        
        internal static string DirectDebitAccountNumberRequiredText {
            get {
                return ResourceManager.GetString("DirectDebitAccountNumberRequiredText", resourceCulture);
            }
        }
        
        internal static string DirectDebitBsbRequiredText {
            get {
                return ResourceManager.GetString("DirectDebitBsbRequiredText", resourceCulture);
            }
        }
        
        internal static string DirectDebitValidBsbRequiredText {
            get {
                return ResourceManager.GetString("DirectDebitValidBsbRequiredText", resourceCulture);
            }
        }
        
        internal static string DirectDebitBSBMinLength {
            get {
                return ResourceManager.GetString("DirectDebitBSBMinLength", resourceCulture);
            }
        }
        
        internal static string DirectDebitDateRequiredText {
            get {
                return ResourceManager.GetString("DirectDebitDateRequiredText", resourceCulture);
            }
        }
        
        internal static string DirectDebitFrequencyLabel {
            get {
                return ResourceManager.GetString("DirectDebitFrequencyLabel", resourceCulture);
            }
        }
        
        internal static string DirectDebitFrequencyInfoText {
            get {
                return ResourceManager.GetString("DirectDebitFrequencyInfoText", resourceCulture);
            }
        }
        
        internal static string DirectDebitNextDirectDebitDateLabel {
            get {
                return ResourceManager.GetString("DirectDebitNextDirectDebitDateLabel", resourceCulture);
            }
        }
        
        internal static string DirectDebitDateInfoLabel {
            get {
                return ResourceManager.GetString("DirectDebitDateInfoLabel", resourceCulture);
            }
        }
        
        internal static string DirectDebitNoChangesText {
            get {
                return ResourceManager.GetString("DirectDebitNoChangesText", resourceCulture);
            }
        }
        
        internal static string DirectDebitNoChangesDescriptionText {
            get {
                return ResourceManager.GetString("DirectDebitNoChangesDescriptionText", resourceCulture);
            }
        }
        
        internal static string DirectDebitMissingFrequencyValue {
            get {
                return ResourceManager.GetString("DirectDebitMissingFrequencyValue", resourceCulture);
            }
        }
        
        internal static string OnboardingClaimsTitle {
            get {
                return ResourceManager.GetString("OnboardingClaimsTitle", resourceCulture);
            }
        }
        
        internal static string OnboardingClaimsSubtitle {
            get {
                return ResourceManager.GetString("OnboardingClaimsSubtitle", resourceCulture);
            }
        }
        
        internal static string OnboardingDigitalCardTitle {
            get {
                return ResourceManager.GetString("OnboardingDigitalCardTitle", resourceCulture);
            }
        }
        
        internal static string OnboardingDigitalCardSubtitle {
            get {
                return ResourceManager.GetString("OnboardingDigitalCardSubtitle", resourceCulture);
            }
        }
        
        internal static string OnboardingExtrasTitle {
            get {
                return ResourceManager.GetString("OnboardingExtrasTitle", resourceCulture);
            }
        }
        
        internal static string OnboardingExtrasSubtitle {
            get {
                return ResourceManager.GetString("OnboardingExtrasSubtitle", resourceCulture);
            }
        }
        
        internal static string OnboardingPaymentsTitle {
            get {
                return ResourceManager.GetString("OnboardingPaymentsTitle", resourceCulture);
            }
        }
        
        internal static string OnboardingPaymentsSubtitle {
            get {
                return ResourceManager.GetString("OnboardingPaymentsSubtitle", resourceCulture);
            }
        }
        
        internal static string OnboardingMessagingTitle {
            get {
                return ResourceManager.GetString("OnboardingMessagingTitle", resourceCulture);
            }
        }
        
        internal static string OnboardingMessagingSubtitle {
            get {
                return ResourceManager.GetString("OnboardingMessagingSubtitle", resourceCulture);
            }
        }
        
        internal static string TopUpBonusExtrasTitle {
            get {
                return ResourceManager.GetString("TopUpBonusExtrasTitle", resourceCulture);
            }
        }
        
        internal static string TopUpBonusDescriptionHeader {
            get {
                return ResourceManager.GetString("TopUpBonusDescriptionHeader", resourceCulture);
            }
        }
        
        internal static string TopUpBonusDescriptionValue {
            get {
                return ResourceManager.GetString("TopUpBonusDescriptionValue", resourceCulture);
            }
        }
        
        internal static string TopUpBonusLearnMoreText {
            get {
                return ResourceManager.GetString("TopUpBonusLearnMoreText", resourceCulture);
            }
        }

        internal static string TopUpBonusLearnMoreDialogTitle {
            get {
                return ResourceManager.GetString("TopUpBonusLearnMoreDialogTitle", resourceCulture);
            }
        }

        internal static string TopUpBonusLearnMoreDialogMessage {
            get {
                return ResourceManager.GetString("TopUpBonusLearnMoreDialogMessage", resourceCulture);
            }
        }
        
        internal static string DirectDebitStatusLabel {
            get {
                return ResourceManager.GetString("DirectDebitStatusLabel", resourceCulture);
            }
        }
        
        internal static string PaymentLabel {
            get {
                return ResourceManager.GetString("PaymentLabel", resourceCulture);
            }
        }

        internal static string DirectDebitStatus {
            get {
                return ResourceManager.GetString("DirectDebitStatus", resourceCulture);
            }
        }

        internal static string PaymentMessageLabel {
            get {
                return ResourceManager.GetString("PaymentMessageLabel", resourceCulture);
            }
        }
        
        internal static string ManageDirectDebitLinkLabel {
            get {
                return ResourceManager.GetString("ManageDirectDebitLinkLabel", resourceCulture);
            }
        }
        
        internal static string SetDirectDebitLinkLabel {
            get {
                return ResourceManager.GetString("SetDirectDebitLinkLabel", resourceCulture);
            }
        }
        
        internal static string MakeOneOffLinkLabel {
            get {
                return ResourceManager.GetString("MakeOneOffLinkLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewTitle {
            get {
                return ResourceManager.GetString("PaymentReviewTitle", resourceCulture);
            }
        }
        
        internal static string PaymentReviewCardholderNameLabel {
            get {
                return ResourceManager.GetString("PaymentReviewCardholderNameLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewCardNumberLabel {
            get {
                return ResourceManager.GetString("PaymentReviewCardNumberLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewCardTypeLabel {
            get {
                return ResourceManager.GetString("PaymentReviewCardTypeLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewExpiryDateLabel {
            get {
                return ResourceManager.GetString("PaymentReviewExpiryDateLabel", resourceCulture);
            }
        }

        internal static string PaymentReviewTitleLabel {
            get {
                return ResourceManager.GetString("PaymentReviewTitleLabel", resourceCulture);
            }
        }

        internal static string PaymentOneOffReviewTitleLabel {
            get {
                return ResourceManager.GetString("PaymentOneOffReviewTitleLabel", resourceCulture);
            }
        }

        internal static string PaymentReviewPaymentMethodLabel {
            get {
                return ResourceManager.GetString("PaymentReviewPaymentMethodLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewFrequencyAndNextDirectDebitLabel {
            get {
                return ResourceManager.GetString("PaymentReviewFrequencyAndNextDirectDebitLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewFrequencyAndDirectDebitValue {
            get {
                return ResourceManager.GetString("PaymentReviewFrequencyAndDirectDebitValue", resourceCulture);
            }
        }
        
        internal static string PaymentReviewMissingFrequencyAndDirectDebitValue {
            get {
                return ResourceManager.GetString("PaymentReviewMissingFrequencyAndDirectDebitValue", resourceCulture);
            }
        }
        
        internal static string PaymentReviewPayNow {
            get {
                return ResourceManager.GetString("PaymentReviewPayNow", resourceCulture);
            }
        }
        
        internal static string PaymentReviewPayOn {
            get {
                return ResourceManager.GetString("PaymentReviewPayOn", resourceCulture);
            }
        }
        
        internal static string PaymentCatchUpPaymentRequiredLabel {
            get {
                return ResourceManager.GetString("PaymentCatchUpPaymentRequiredLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewCatchupPaymentRequiredSubtitle {
            get {
                return ResourceManager.GetString("PaymentReviewCatchupPaymentRequiredSubtitle", resourceCulture);
            }
        }
        
        internal static string PaymentReviewDirectDebitAgreementLabel {
            get {
                return ResourceManager.GetString("PaymentReviewDirectDebitAgreementLabel", resourceCulture);
            }
        }
        
        internal static string PaymentOneOffReviewDirectDebitAgreementLabel {
            get {
                return ResourceManager.GetString("PaymentOneOffReviewDirectDebitAgreementLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewDirectDebitAgreementAccessibleLabel {
            get {
                return ResourceManager.GetString("PaymentReviewDirectDebitAgreementAccessibleLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewBottomButtonLabel {
            get {
                return ResourceManager.GetString("PaymentReviewBottomButtonLabel", resourceCulture);
            }
        }
        
        internal static string PaymentManageDirectDebitRequiredBodyLabel {
            get {
                return ResourceManager.GetString("PaymentManageDirectDebitRequiredBodyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentReviewCatchupBottomButtonLabel {
            get {
                return ResourceManager.GetString("PaymentReviewCatchupBottomButtonLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationTitle {
            get {
                return ResourceManager.GetString("PaymentConfirmationTitle", resourceCulture);
            }
        }

        internal static string PaymentConfirmationSuccessfulLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationSuccessfulLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationSetupLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationSetupLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationSetupInstantLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationSetupInstantLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationOneOffSuccessfulLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationOneOffSuccessfulLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationOneOffSetupLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationOneOffSetupLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationOneOffSetupInstantLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationOneOffSetupInstantLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationCatchupLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCatchupLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationCatchupInstantLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCatchupInstantLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationCatchupWithdrawnLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCatchupWithdrawnLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationCatchupPaymentLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCatchupPaymentLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationBankAccountLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationBankAccountLabel", resourceCulture);
            }
        }

        internal static string PaymentConfirmationCreditCardLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCreditCardLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationDateProcessedLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationDateProcessedLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationNextDirectDebitLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationNextDirectDebitLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationUserFooterText {
            get {
                return ResourceManager.GetString("PaymentConfirmationUserFooterText", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationUserFooterTextUplifted {
            get {
                return ResourceManager.GetString("PaymentConfirmationUserFooterTextUplifted", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationClickifyLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationClickifyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationBottomButtonLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationBottomButtonLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorHeaderLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorHeaderLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorPaymentProcessLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorPaymentProcessLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorDirectDebitProcessLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorDirectDebitProcessLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorPaymentAndDirectDebitProcessLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorPaymentAndDirectDebitProcessLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorDateLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorDateLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorTopLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorTopLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorMiddleLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorMiddleLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationErrorBottomLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationErrorBottomLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationSendAMessageButtonLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationSendAMessageButtonLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationBackButtonLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationBackButtonLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationCatchupErrorDescriptionLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCatchupErrorDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationPaymentProviderErrorDescriptionLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationPaymentProviderErrorDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationCatchupErrorLabel {
            get {
                return ResourceManager.GetString("PaymentConfirmationCatchupErrorLabel", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationMakeOneOffText {
            get {
                return ResourceManager.GetString("PaymentConfirmationMakeOneOffText", resourceCulture);
            }
        }
        
        internal static string PaymentConfirmationBackToHomeText {
            get {
                return ResourceManager.GetString("PaymentConfirmationBackToHomeText", resourceCulture);
            }
        }
        
        internal static string AcknowledgementOfCountry {
            get {
                return ResourceManager.GetString("AcknowledgementOfCountry", resourceCulture);
            }
        }
        
        internal static string SettingsDeleteAccount {
            get {
                return ResourceManager.GetString("SettingsDeleteAccount", resourceCulture);
            }
        }
        
        internal static string DeleteAccountHeading {
            get {
                return ResourceManager.GetString("DeleteAccountHeading", resourceCulture);
            }
        }
        
        internal static string DeleteAccountBody {
            get {
                return ResourceManager.GetString("DeleteAccountBody", resourceCulture);
            }
        }
        
        internal static string DeleteAccountBodyClickableLink {
            get {
                return ResourceManager.GetString("DeleteAccountBodyClickableLink", resourceCulture);
            }
        }
        
        internal static string DeleteAccountBodyClickableLinkHint {
            get {
                return ResourceManager.GetString("DeleteAccountBodyClickableLinkHint", resourceCulture);
            }
        }
        
        internal static string DeleteRequestButton {
            get {
                return ResourceManager.GetString("DeleteRequestButton", resourceCulture);
            }
        }
        
        internal static string ExperiencingTechnicalIssues {
            get {
                return ResourceManager.GetString("ExperiencingTechnicalIssues", resourceCulture);
            }
        }
        
        internal static string PleaseTryAgain {
            get {
                return ResourceManager.GetString("PleaseTryAgain", resourceCulture);
            }
        }
        
        internal static string ExtrasCacheUpdatedOn {
            get {
                return ResourceManager.GetString("ExtrasCacheUpdatedOn", resourceCulture);
            }
        }
        
        internal static string PaymentManageDirectDebitBackButtonTitle {
            get {
                return ResourceManager.GetString("PaymentManageDirectDebitBackButtonTitle", resourceCulture);
            }
        }
        
        internal static string PaymentManageDirectDebitBackButtonMessage {
            get {
                return ResourceManager.GetString("PaymentManageDirectDebitBackButtonMessage", resourceCulture);
            }
        }
        
        internal static string PaymentManageDirectDebitBackButtonOk {
            get {
                return ResourceManager.GetString("PaymentManageDirectDebitBackButtonOk", resourceCulture);
            }
        }
        
        internal static string HealthShareProviderCategory {
            get {
                return ResourceManager.GetString("HealthShareProviderCategory", resourceCulture);
            }
        }
        
        internal static string HealthShareLoadingLabel {
            get {
                return ResourceManager.GetString("HealthShareLoadingLabel", resourceCulture);
            }
        }
        
        internal static string WebLoadingErrorTitle {
            get {
                return ResourceManager.GetString("WebLoadingErrorTitle", resourceCulture);
            }
        }
        
        internal static string WebLoadingErrorMessage {
            get {
                return ResourceManager.GetString("WebLoadingErrorMessage", resourceCulture);
            }
        }
        
        internal static string PaymentsCardDetailsPageTitle {
            get {
                return ResourceManager.GetString("PaymentsCardDetailsPageTitle", resourceCulture);
            }
        }
        
        internal static string CreditCardVerifiedToastMessage {
            get {
                return ResourceManager.GetString("CreditCardVerifiedToastMessage", resourceCulture);
            }
        }
        
        internal static string OrthodonticPaidInFullQuestion {
            get {
                return ResourceManager.GetString("OrthodonticPaidInFullQuestion", resourceCulture);
            }
        }
        
        internal static string OrthodonticPaidInFullYes {
            get {
                return ResourceManager.GetString("OrthodonticPaidInFullYes", resourceCulture);
            }
        }
        
        internal static string OrthodonticPaidInFullNo {
            get {
                return ResourceManager.GetString("OrthodonticPaidInFullNo", resourceCulture);
            }
        }
        
        internal static string OrthodonticPaidInFullError {
            get {
                return ResourceManager.GetString("OrthodonticPaidInFullError", resourceCulture);
            }
        }
        
        internal static string OrthodonticFinalClaimQuestion {
            get {
                return ResourceManager.GetString("OrthodonticFinalClaimQuestion", resourceCulture);
            }
        }
        
        internal static string OrthodonticFinalClaimYes {
            get {
                return ResourceManager.GetString("OrthodonticFinalClaimYes", resourceCulture);
            }
        }
        
        internal static string OrthodonticFinalClaimNo {
            get {
                return ResourceManager.GetString("OrthodonticFinalClaimNo", resourceCulture);
            }
        }
        
        internal static string OrthodonticFinalClaimError {
            get {
                return ResourceManager.GetString("OrthodonticFinalClaimError", resourceCulture);
            }
        }
        
        internal static string OrthodonticTotalCost {
            get {
                return ResourceManager.GetString("OrthodonticTotalCost", resourceCulture);
            }
        }
        
        internal static string OrthodonticTotalCostEmptyError {
            get {
                return ResourceManager.GetString("OrthodonticTotalCostEmptyError", resourceCulture);
            }
        }
        
        internal static string OrthodonticTotalCostZeroError {
            get {
                return ResourceManager.GetString("OrthodonticTotalCostZeroError", resourceCulture);
            }
        }
        
        internal static string OrthodonticTotalCostExceedsError {
            get {
                return ResourceManager.GetString("OrthodonticTotalCostExceedsError", resourceCulture);
            }
        }
        
        internal static string DirectDebitDoneAlertTitle {
            get {
                return ResourceManager.GetString("DirectDebitDoneAlertTitle", resourceCulture);
            }
        }
        
        internal static string DirectDebitDoneAlertBody {
            get {
                return ResourceManager.GetString("DirectDebitDoneAlertBody", resourceCulture);
            }
        }
        
        internal static string OneOffPaymentTitle {
            get {
                return ResourceManager.GetString("OneOffPaymentTitle", resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDateLabel {
            get {
                return ResourceManager.GetString("OneOffPaymentDateLabel", resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDateHintLabel {
            get {
                return ResourceManager.GetString("OneOffPaymentDateHintLabel", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyWeeklyLabel {
            get {
                return ResourceManager.GetString("PaymentFrequencyWeeklyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyFortnightlyLabel {
            get {
                return ResourceManager.GetString("PaymentFrequencyFortnightlyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyMonthlyLabel {
            get {
                return ResourceManager.GetString("PaymentFrequencyMonthlyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyQuarterlyLabel {
            get {
                return ResourceManager.GetString("PaymentFrequencyQuarterlyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyHalfYearlyLabel {
            get {
                return ResourceManager.GetString("PaymentFrequencyHalfYearlyLabel", resourceCulture);
            }
        }
        
        internal static string PaymentFrequencyYearlyLabel {
            get {
                return ResourceManager.GetString("PaymentFrequencyYearlyLabel", resourceCulture);
            }
        }
        
        internal static string GenericErrorDialogTitle {
            get {
                return ResourceManager.GetString("GenericErrorDialogTitle", resourceCulture);
            }
        }
        
        internal static string GenericErrorDialogMessage {
            get {
                return ResourceManager.GetString("GenericErrorDialogMessage", resourceCulture);
            }
        }
        
        internal static string SelectProviderByNameTabTitle {
            get {
                return ResourceManager.GetString("SelectProviderByNameTabTitle", resourceCulture);
            }
        }

        internal static string SelectProviderByNumberTabTitle {
            get {
                return ResourceManager.GetString("SelectProviderByNumberTabTitle", resourceCulture);
            }
        }

        internal static string SearchButton {
            get {
                return ResourceManager.GetString("SearchButton", resourceCulture);
            }
        }

        internal static string ClearResultsButton {
            get {
                return ResourceManager.GetString("ClearResultsButton", resourceCulture);
            }
        }

        internal static string ResultsFoundLabel {
            get {
                return ResourceManager.GetString("ResultsFoundLabel", resourceCulture);
            }
        }

        internal static string PreviouslyUsedProvidersLabel {
            get {
                return ResourceManager.GetString("PreviouslyUsedProvidersLabel", resourceCulture);
            }
        }
        
        internal static string ResultsContainerAccessibilityHint {
            get {
                return ResourceManager.GetString("ResultsContainerAccessibilityHint", resourceCulture);
            }
        }
        
        internal static string ClaimSaveArrearsNavigationMessage {
            get {
                return ResourceManager.GetString("ClaimSaveArrearsNavigationMessage", resourceCulture);
            }
        }
        
        internal static string ClaimSaveArrearsNavigationTitle {
            get {
                return ResourceManager.GetString("ClaimSaveArrearsNavigationTitle", resourceCulture);
            }
        }
        
        internal static string YesProceed {
            get {
                return ResourceManager.GetString("YesProceed", resourceCulture);
            }
        }
        
        internal static string NoGoBack {
            get {
                return ResourceManager.GetString("NoGoBack", resourceCulture);
            }
        }
        
        internal static string OneOffPaymentsIsAlreadyCoveredInfoMessage {
            get {
                return ResourceManager.GetString("OneOffPaymentsIsAlreadyCoveredInfoMessage", resourceCulture);
            }
        }
        
        internal static string OverduePaymentAlertMessage {
            get {
                return ResourceManager.GetString("OverduePaymentAlertMessage", resourceCulture);
            }
        }
        
        internal static string OverduePaymentAlertBody {
            get {
                return ResourceManager.GetString("OverduePaymentAlertBody", resourceCulture);
            }
        }
        
        internal static string OshcOverduePaymentAlertMessage {
            get {
                return ResourceManager.GetString("OshcOverduePaymentAlertMessage", resourceCulture);
            }
        }
        
        internal static string OshcOverduePaymentAlertBody {
            get {
                return ResourceManager.GetString("OshcOverduePaymentAlertBody", resourceCulture);
            }
        }
        
        internal static string ClaimScreenAddNewItemTitle {
            get {
                return ResourceManager.GetString("ClaimScreenAddNewItemTitle", resourceCulture);
            }
        }
        
        internal static string ClaimScreenAddNewItemButtonTitle {
            get {
                return ResourceManager.GetString("ClaimScreenAddNewItemButtonTitle", resourceCulture);
            }
        }
        
        internal static string ClaimScreenNoItemsHeader {
            get {
                return ResourceManager.GetString("ClaimScreenNoItemsHeader", resourceCulture);
            }
        }
        
        internal static string TreatmentEditAction {
            get {
                return ResourceManager.GetString("TreatmentEditAction", resourceCulture);
            }
        }
        
        internal static string TreatmentDuplicateAction {
            get {
                return ResourceManager.GetString("TreatmentDuplicateAction", resourceCulture);
            }
        }
        
        internal static string TreatmentDeleteAction {
            get {
                return ResourceManager.GetString("TreatmentDeleteAction", resourceCulture);
            }
        }
    }
}
