using App.Claims;

namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {
        
        internal static string MembershipTypeAccessibilityLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(161827), resourceCulture);
            }
        }
        
        internal static string MemberNameAndSuffixAccessibilityLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(161794), resourceCulture);
            }
        }
        
        internal static string PaymentScheduleLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162788), resourceCulture);
            }
        }
        
        internal static string PremiumFormatLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162767), resourceCulture);
            }
        }
        
        internal static string PremiumLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162780), resourceCulture);
            }
        }
        
        internal static string CurrentlyPaidUntilLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162735), resourceCulture);
            }
        }
        
        internal static string NextPaymentLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162743), resourceCulture);
            }
        }
        
        internal static string MakeOneOffPaymentLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162694), resourceCulture);
            }
        }
        
        internal static string MakeOneOffPaymentInArrearsLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162671), resourceCulture);
            }
        }
        
        internal static string PayToBeCoveredUntilLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162639), resourceCulture);
            }
        }
        
        internal static string PaymentInArrearsTileMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(162646), resourceCulture);
            }
        }
        
        internal static string PaymentInArrearsTileHighlightedText {
            get {
                return ResourceManager.GetString(StringTable3.Get(162610), resourceCulture);
            }
        }
        
        internal static string ChangeAmountLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162582), resourceCulture);
            }
        }
        
        internal static string PayUsingLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162532), resourceCulture);
            }
        }
        
        internal static string AddCreditOrDebitCardLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162550), resourceCulture);
            }
        }
        
        internal static string AcceptedModesOfPaymentLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162524), resourceCulture);
            }
        }
        
        internal static string DateLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162488), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentCoveredDaysLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162486), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentWithGapCoveredDaysLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162448), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentMakeAnotherPaymentLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162379), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentCoveredDateLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162350), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentAccountInArrearsLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162312), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentGoBackToSuggestedDateButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(163309), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentPayTodayLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163268), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentAmountLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163233), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentSuggestedAmountLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163208), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentToCoverYouUntilLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163182), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDirectDebitToCoverYouUntilLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163148), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentOutstandingBalanceLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163135), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentToCoverYouUntilTodayLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163090), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDescriptionInArrearsLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163019), resourceCulture);
            }
        }
        
        internal static string UpliftedOneOffPaymentDescriptionInArrearsLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162988), resourceCulture);
            }
        }
        
        internal static string UpliftedOneOffPaymentReviewLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162973), resourceCulture);
            }
        }
        
        internal static string UpliftedOneOffPaymentCreditCardLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162940), resourceCulture);
            }
        }
        
        internal static string CreditCardDetailsRequiredLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162903), resourceCulture);
            }
        }
        
        internal static string CreditCardDetailsRequiredDescriptionLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(162864), resourceCulture);
            }
        }
        
        internal static string BankAccountNamePlaceholder {
            get {
                return ResourceManager.GetString(StringTable3.Get(163822), resourceCulture);
            }
        }
        
        internal static string BankAccountBsbPlaceholder {
            get {
                return ResourceManager.GetString(StringTable3.Get(163787), resourceCulture);
            }
        }
        
        internal static string BankAccountNumberPlaceholder {
            get {
                return ResourceManager.GetString(StringTable3.Get(163793), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDescriptionInArrearsBoldText {
            get {
                return ResourceManager.GetString(StringTable3.Get(163772), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDetailsAllAmountsAccessibilityText {
            get {
                return ResourceManager.GetString(StringTable3.Get(163690), resourceCulture);
            }
        }
        
        internal static string OneOffPaymentDetailsSingleAmountsAccessibilityText {
            get {
                return ResourceManager.GetString(StringTable3.Get(163674), resourceCulture);
            }
        }
        
        internal static string AcceptedModesOfPaymentAccessibilityLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163599), resourceCulture);
            }
        }
        
        internal static string PaymentAssistanceMenuItem {
            get {
                return ResourceManager.GetString(StringTable3.Get(163558), resourceCulture);
            }
        }
        
        internal static string ReportPaymentIssueMenuItem {
            get {
                return ResourceManager.GetString(StringTable3.Get(163532), resourceCulture);
            }
        }
        
        internal static string AskQuestionMenuItem {
            get {
                return ResourceManager.GetString(StringTable3.Get(163497), resourceCulture);
            }
        }
        
        internal static string ReviewAndPayWithAmountLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163517), resourceCulture);
            }
        }
        
        internal static string ReviewAndPayLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(163481), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(163439), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsDirectDebitArrearsDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(163445), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsDescriptionClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(163361), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsDescriptionBoldText {
            get {
                return ResourceManager.GetString(StringTable3.Get(163354), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsAgentBranchDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(147960), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsDescriptionAgentBranchClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(147923), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsInArrearsDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(147841), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsInArrearsDescriptionBoldText {
            get {
                return ResourceManager.GetString(StringTable3.Get(147814), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsDescriptionAccessibleHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(147795), resourceCulture);
            }
        }
        
        internal static string ManagePaymentsChangeAmountLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(147723), resourceCulture);
            }
        }
        
        internal static string PaymentAmountHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(147691), resourceCulture);
            }
        }
        
        internal static string SharePaymentAmount {
            get {
                return ResourceManager.GetString(StringTable3.Get(147705), resourceCulture);
            }
        }
        
        internal static string SharePaymentDate {
            get {
                return ResourceManager.GetString(StringTable3.Get(147662), resourceCulture);
            }
        }
        
        internal static string SharePaymentReferenceNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(147677), resourceCulture);
            }
        }
        
        internal static string PaymentAmountErrorTooLow {
            get {
                return ResourceManager.GetString(StringTable3.Get(147641), resourceCulture);
            }
        }
        
        internal static string PaymentAmountErrorTooHigh {
            get {
                return ResourceManager.GetString(StringTable3.Get(147584), resourceCulture);
            }
        }
        
        internal static string PaymentMethodError {
            get {
                return ResourceManager.GetString(StringTable3.Get(147566), resourceCulture);
            }
        }
        
        internal static string OptionsButtonAccessibilityLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(147571), resourceCulture);
            }
        }
        
        internal static string OptionsButtonAccessibilityHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(147539), resourceCulture);
            }
        }
        
        internal static string ReviewPaymentDialogLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(147516), resourceCulture);
            }
        }
        
        internal static string ReviewPaymentDialogMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(147483), resourceCulture);
            }
        }
        
        internal static string ReviewPaymentDialogMessagePart2 {
            get {
                return ResourceManager.GetString(StringTable3.Get(148448), resourceCulture);
            }
        }
        
        internal static string ReviewPaymentDialogClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148416), resourceCulture);
            }
        }
        
        internal static string ReviewPaymentDialogConfirmText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148391), resourceCulture);
            }
        }
        
        internal static string PaymentResultSuccessTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(148352), resourceCulture);
            }
        }
        
        internal static string PaymentResultErrorTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(148334), resourceCulture);
            }
        }
        
        internal static string PaymentResultFailedTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(148342), resourceCulture);
            }
        }
        
        internal static string PaymentResultReferenceText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148317), resourceCulture);
            }
        }
        
        internal static string PaymentResultSuccessDescriptionText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148282), resourceCulture);
            }
        }
        
        internal static string PaymentResultFailedDescriptionText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148254), resourceCulture);
            }
        }
        
        internal static string PaymentResultFailedMessageUsText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148211), resourceCulture);
            }
        }
        
        internal static string PaymentResultFailedMessageUsClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148178), resourceCulture);
            }
        }
        
        internal static string PaymentResultCoreSystemFailureText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148104), resourceCulture);
            }
        }
        
        internal static string PaymentResultCoreSystemFailureClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148077), resourceCulture);
            }
        }
        
        internal static string PaymentResultDateProcessedLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(148057), resourceCulture);
            }
        }
        
        internal static string PaymentResultFooterText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148025), resourceCulture);
            }
        }
        
        internal static string PaymentResultFooterClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(147969), resourceCulture);
            }
        }
        
        internal static string PaymentResultCoveredUntilLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(148960), resourceCulture);
            }
        }
        
        internal static string PaymentFeedbackPrefillText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148929), resourceCulture);
            }
        }
        
        internal static string ShareButtonLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(148910), resourceCulture);
            }
        }
        
        internal static string PaymentExpiryDateError {
            get {
                return ResourceManager.GetString(StringTable3.Get(148925), resourceCulture);
            }
        }
        
        internal static string PaymentCardholderNameError {
            get {
                return ResourceManager.GetString(StringTable3.Get(148870), resourceCulture);
            }
        }
        
        internal static string PaymentVisaOption {
            get {
                return ResourceManager.GetString(StringTable3.Get(148835), resourceCulture);
            }
        }
        
        internal static string PaymentMastercardOption {
            get {
                return ResourceManager.GetString(StringTable3.Get(148849), resourceCulture);
            }
        }
        
        internal static string PaymentCardNumberLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(148825), resourceCulture);
            }
        }
        
        internal static string PaymentSelectCardTypeLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(148770), resourceCulture);
            }
        }
        
        internal static string PaymentChangeButtonText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148751), resourceCulture);
            }
        }
        
        internal static string ShareButtonAccessibilityHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(148759), resourceCulture);
            }
        }
        
        internal static string AddCardButton {
            get {
                return ResourceManager.GetString(StringTable3.Get(148722), resourceCulture);
            }
        }
        
        internal static string PaymentExpiryHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(148684), resourceCulture);
            }
        }
        
        internal static string PaymentCardholderNameHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(148690), resourceCulture);
            }
        }
        
        internal static string PaymentOutageTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(148664), resourceCulture);
            }
        }
        
        internal static string PaymentOutageText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148621), resourceCulture);
            }
        }
        
        internal static string PaymentOutageCallNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(148627), resourceCulture);
            }
        }
        
        internal static string PaymentCreditCardAuthorisationText {
            get {
                return ResourceManager.GetString(StringTable3.Get(148603), resourceCulture);
            }
        }
        
        internal static string PaymentFailedPickUpNewCard {
            get {
                return ResourceManager.GetString(StringTable3.Get(148568), resourceCulture);
            }
        }
        
        internal static string PaymentFailedInvalidCardNumber {
            get {
                return ResourceManager.GetString(StringTable3.Get(148517), resourceCulture);
            }
        }
        
        internal static string PaymentFailedNoCreditAccount {
            get {
                return ResourceManager.GetString(StringTable3.Get(148486), resourceCulture);
            }
        }
        
        internal static string PaymentFailedCardReportedLost {
            get {
                return ResourceManager.GetString(StringTable3.Get(149473), resourceCulture);
            }
        }
        
        internal static string PaymentFailedInsufficientFunds {
            get {
                return ResourceManager.GetString(StringTable3.Get(149443), resourceCulture);
            }
        }
        
        internal static string PaymentFailedExpiredCard {
            get {
                return ResourceManager.GetString(StringTable3.Get(149420), resourceCulture);
            }
        }
        
        internal static string PaymentFailedReferToFinancialInstitution {
            get {
                return ResourceManager.GetString(StringTable3.Get(149387), resourceCulture);
            }
        }
        
        internal static string InferredAddressWarningTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(149346), resourceCulture);
            }
        }
        
        internal static string InferredAddressWarningMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149326), resourceCulture);
            }
        }
        
        internal static string PaymentInArrearsDirectDebitMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149288), resourceCulture);
            }
        }
        
        internal static string PaymentInArrearsAgentBranchMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149261), resourceCulture);
            }
        }
        
        internal static string PaymentInArrearsDDHighlightedText {
            get {
                return ResourceManager.GetString(StringTable3.Get(149218), resourceCulture);
            }
        }
        
        internal static string PaymentInArrearsABHighlightedText {
            get {
                return ResourceManager.GetString(StringTable3.Get(149184), resourceCulture);
            }
        }
        
        internal static string RemainingLimitsNotAvailable {
            get {
                return ResourceManager.GetString(StringTable3.Get(149158), resourceCulture);
            }
        }
        
        internal static string LimitsNotAvailable {
            get {
                return ResourceManager.GetString(StringTable3.Get(149122), resourceCulture);
            }
        }
        
        internal static string ExtrasAmountAdjustedMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149143), resourceCulture);
            }
        }
        
        internal static string ExtrasAmountAdjustedViewPhisClickableText {
            get {
                return ResourceManager.GetString(StringTable3.Get(149107), resourceCulture);
            }
        }
        
        internal static string ExtrasPdfAccessibilityHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(149033), resourceCulture);
            }
        }
        
        internal static string DistanceMeters {
            get {
                return ResourceManager.GetString(StringTable3.Get(149046), resourceCulture);
            }
        }
        
        internal static string DistanceKiloMeters {
            get {
                return ResourceManager.GetString(StringTable3.Get(148999), resourceCulture);
            }
        }
        
        internal static string RestoreClaimDialogTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(149012), resourceCulture);
            }
        }
        
        internal static string RestoreClaimDialogMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(150012), resourceCulture);
            }
        }
        
        internal static string RestoreClaimDialogContinueText {
            get {
                return ResourceManager.GetString(StringTable3.Get(149978), resourceCulture);
            }
        }
        
        internal static string RestoreClaimDialogAbandonText {
            get {
                return ResourceManager.GetString(StringTable3.Get(149947), resourceCulture);
            }
        }
        
        internal static string RestoreClaimAbandonDialogTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(149893), resourceCulture);
            }
        }
        
        internal static string RestoreClaimAbandonDialogMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149862), resourceCulture);
            }
        }
        
        internal static string BravavelPartnerDetailScreen {
            get {
                return ResourceManager.GetString(StringTable3.Get(149829), resourceCulture);
            }
        }
        
        internal static string FindProviderOpticalMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149805), resourceCulture);
            }
        }
        
        internal static string FindProviderBravavelOptical {
            get {
                return ResourceManager.GetString(StringTable3.Get(149770), resourceCulture);
            }
        }
        
        internal static string FindProviderSpecsavers {
            get {
                return ResourceManager.GetString(StringTable3.Get(149778), resourceCulture);
            }
        }
        
        internal static string FindProviderSelectionHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(149755), resourceCulture);
            }
        }
        
        internal static string MessagingTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(149697), resourceCulture);
            }
        }
        
        internal static string MessagingWelcomeMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(149714), resourceCulture);
            }
        }
        
        internal static string MessagingConnectingStatus {
            get {
                return ResourceManager.GetString(StringTable3.Get(149690), resourceCulture);
            }
        }
        
        internal static string MessagingConnectingErrorStatus {
            get {
                return ResourceManager.GetString(StringTable3.Get(149632), resourceCulture);
            }
        }
        
        internal static string MessagingEndChat {
            get {
                return ResourceManager.GetString(StringTable3.Get(149601), resourceCulture);
            }
        }
        
        internal static string MessagingPushNotificationDefaultTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(149616), resourceCulture);
            }
        }
        
        internal static string MessagingPushNotificationDefaultBody {
            get {
                return ResourceManager.GetString(StringTable3.Get(149546), resourceCulture);
            }
        }
        
        internal static string AreYouSureDialogTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(149517), resourceCulture);
            }
        }
        
        internal static string MessagingEndChatDialog {
            get {
                return ResourceManager.GetString(StringTable3.Get(149527), resourceCulture);
            }
        }
        
        internal static string MessagingLoadingText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150520), resourceCulture);
            }
        }

        internal static string MessagingLoadingErrorText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150467), resourceCulture);
            }
        }

        internal static string DefaultPushNotificationChannelId {
            get {
                return ResourceManager.GetString(StringTable3.Get(150441), resourceCulture);
            }
        }

        internal static string DefaultPushNotificationChannelName {
            get {
                return ResourceManager.GetString(StringTable3.Get(150408), resourceCulture);
            }
        }

        internal static string DefaultPushNotificationChannelDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(150381), resourceCulture);
            }
        }

        internal static string MessagingPushNotificationChannelId {
            get {
                return ResourceManager.GetString(StringTable3.Get(150363), resourceCulture);
            }
        }

        internal static string MessagingPushNotificationChannelName {
            get {
                return ResourceManager.GetString(StringTable3.Get(150328), resourceCulture);
            }
        }

        internal static string MessagingPushNotificationChannelDescription {
            get {
                return ResourceManager.GetString(StringTable3.Get(150291), resourceCulture);
            }
        }

        internal static string ClaimSubmissionMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(150223), resourceCulture);
            }
        }

        internal static string ClaimSubmissionTakeLongerMessage {
            get {
                return ResourceManager.GetString(StringTable3.Get(150224), resourceCulture);
            }
        }

        internal static string MessageBubbleAccessibleHint {
            get {
                return ResourceManager.GetString(StringTable3.Get(150199), resourceCulture);
            }
        }

        internal static string MultipleMessagesAccessibleLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(150163), resourceCulture);
            }
        }

        internal static string OneMessageAccessibleLabel {
            get {
                return ResourceManager.GetString(StringTable3.Get(150131), resourceCulture);
            }
        }

        internal static string NewMessageReceivedAnnouncement {
            get {
                return ResourceManager.GetString(StringTable3.Get(150105), resourceCulture);
            }
        }

        internal static string FirstNewMessageReceivedAnnouncement {
            get {
                return ResourceManager.GetString(StringTable3.Get(150074), resourceCulture);
            }
        }

        internal static string CancelClaimSubmissionButtonText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150046), resourceCulture);
            }
        }

        internal static string CancelClaimSubmissionDescriptionLabelText {
            get {
                return ResourceManager.GetString(StringTable3.Get(151038), resourceCulture);
            }
        }

        internal static string RetrySubmissionButtonText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150996), resourceCulture);
            }
        }

        internal static string RetrySubmissionDescriptionLabelText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150962), resourceCulture);
            }
        }

        internal static string CancelledSubmissionDescriptionLabelText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150934), resourceCulture);
            }
        }

        internal static string RetrySubmissionConfirmationLabelText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150862), resourceCulture);
            }
        }

        internal static string PossibleToRecoverCostLabelText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150817), resourceCulture);
            }
        }

        internal static string HowToRecoverCostLabelText {
            get {
                return ResourceManager.GetString(StringTable3.Get(150786), resourceCulture);
            }
        }

        internal static string ClaimSubmissionMessageFailedTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(150760), resourceCulture);
            }
        }

        internal static string ClaimSubmissionMessageFailedBody {
            get {
                return ResourceManager.GetString(StringTable3.Get(150734), resourceCulture);
            }
        }

        internal static string RetrySubmittingDialogTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(150701), resourceCulture);
            }
        }

        internal static string ManageDirectDebitPageTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(150666), resourceCulture);
            }
        }

        internal static string SetupDirectDebitPageTitle {
            get {
                return ResourceManager.GetString(StringTable3.Get(150679), resourceCulture);
            }
        }
    }
}
