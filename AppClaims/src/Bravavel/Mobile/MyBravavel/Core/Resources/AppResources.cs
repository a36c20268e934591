/*
 * Exposes localized display text as read-only static string properties. Each getter first turns a
 * fixed integer into a resource key through App.Claims.StringTable3.Get, then asks
 * ResourceManager.GetString for that key in resourceCulture. The getters share only
 * ResourceManager and resourceCulture, keep no state of their own, and can be read in any order or
 * not at all. Nothing is cached, so every read repeats both lookups and returns text for whatever
 * resourceCulture is at that moment. The key comes from the integer and not from the property
 * name, so renaming a property leaves its text unchanged but breaks the callers that use the old
 * name.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {
        
        /// <summary>
        /// The integer passed to StringTable3.Get is the only thing that tells one getter apart
        /// from another, since every other token in each body is the same. A new entry follows this
        /// same shape with its own integer and a resource entry for the key that integer resolves
        /// to.
        /// </summary>
        internal static string ExtrasSummaryLegendWaitingPeriod {
            get {
                // Key resolution runs before the resource lookup on every read. If a key has no
                // entry for resourceCulture or any of its fallback cultures,
                // ResourceManager.GetString returns null rather than throwing. Callers that
                // format, measure or concatenate the result must therefore cope with null.
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136265), resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned string reflects the culture in force when the property was read. A caller
        /// that stores it keeps that language and must read the property again to pick up a later
        /// change to resourceCulture.
        /// </summary>
        internal static string ExtrasORSeparator {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136232), resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the resource text exactly as stored and applies no string.Format. Any
        /// placeholders in the entry stay in place until a caller fills them with its own
        /// arguments.
        /// </summary>
        internal static string ExtrasTitleWithSublimit {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136254), resourceCulture);
            }
        }
        
        /// <summary>
        /// No getter depends on another having been read first. Each one resolves its own key from
        /// scratch, so reading PleaseSelectService alone works as well as reading it after its
        /// neighbours.
        /// </summary>
        internal static string PleaseSelectService {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136198), resourceCulture);
            }
        }
        
        internal static string NonDollarAmountInfoNote {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137194), resourceCulture);
            }
        }
        
        /// <summary>
        /// Being internal, this property can be read only from code in the same assembly or one the
        /// assembly grants internal access to. Being static on a sealed class, it needs no instance
        /// and cannot be overridden.
        /// </summary>
        internal static string InTransitionMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137202), resourceCulture);
            }
        }
        
        internal static string NoOnlineAuthorityToUpdateMembershipAddress {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137158), resourceCulture);
            }
        }
        
        /// <summary>
        /// Callers bind to this exact member name. Changing the name means updating each call site,
        /// while the text fetched stays tied to the integer below.
        /// </summary>
        internal static string NoOnlineAuthorityToOrderMebershipCard {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137139), resourceCulture);
            }
        }
        
        internal static string DigitalCardAccessibilityMembershipLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137109), resourceCulture);
            }
        }
        
        internal static string DigitalCardAccessibilityMemberValue {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137037), resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here it has no setter. The text can change only through the resource
        /// entry or the integer passed to Get; nothing can assign it at run time.
        /// </summary>
        internal static string DigitalCardTurnOnNfcMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136993), resourceCulture);
            }
        }
        
        internal static string DigitalCardNoNfcMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136973), resourceCulture);
            }
        }
        
        /// <summary>
        /// Two getters that were handed the same integer would return identical text. The integer,
        /// not the property, decides which entry is shown.
        /// </summary>
        internal static string DigitalCardTurnOnNfcButton {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136981), resourceCulture);
            }
        }
        
        internal static string ClaimHistoryNoAuthorityText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136946), resourceCulture);
            }
        }
        
        internal static string PersonalInformationFormDownloadFail {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136926), resourceCulture);
            }
        }
        
        /// <summary>
        /// Repeated reads each redo the Get call and the resource lookup, for example when a
        /// template renders many rows that show this label. A caller that needs the value many
        /// times in one pass can read it once and reuse it.
        /// </summary>
        internal static string ReadMoreButton {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136882), resourceCulture);
            }
        }
        
        internal static string EnEService {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136835), resourceCulture);
            }
        }
        
        internal static string EnECombinedLifetime {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136856), resourceCulture);
            }
        }
        
        internal static string EnELifetime {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136812), resourceCulture);
            }
        }
        
        internal static string EnELifetimeBadge {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136824), resourceCulture);
            }
        }
        
        internal static string CombinedYearly {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136783), resourceCulture);
            }
        }
        
        /// <summary>
        /// The body is the same pattern as the rest. The text depends only on the integer and on
        /// resourceCulture, whatever the member name suggests.
        /// </summary>
        internal static string EnESub {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136792), resourceCulture);
            }
        }
        
        internal static string EnEYearly {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136785), resourceCulture);
            }
        }
        
        internal static string EnECombinedMembershipLifetime {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136751), resourceCulture);
            }
        }
        
        internal static string EnEMembershipLifetime {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136713), resourceCulture);
            }
        }
        
        internal static string EnECombinedMembership {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(136723), resourceCulture);
            }
        }
        
        /// <summary>
        /// Moving a getter to another place in the class changes nothing at run time, because each
        /// one resolves its own key. The order of members in this file carries no meaning.
        /// </summary>
        internal static string EnEMembership {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137701), resourceCulture);
            }
        }
        
        internal static string PartnerInfoDetailScreen {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137719), resourceCulture);
            }
        }
        
        internal static string PartnerInfoLinkDetailScreen {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137695), resourceCulture);
            }
        }
        
        internal static string OpenButton {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137659), resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter and its neighbours differ only in the integer handed to Get. Swapping two
        /// integers swaps the texts the two properties return, and the compiler reports no error.
        /// </summary>
        internal static string ServiceSelectionMessageAvailableLater {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137648), resourceCulture);
            }
        }
        
        internal static string ServiceSelectionMessageAvailableNow {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137578), resourceCulture);
            }
        }
        
        internal static string ServiceSelectionMessageLessThanFourServices {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137550), resourceCulture);
            }
        }
        
        internal static string ServiceSelectionMessageMoreThanFourServices {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137530), resourceCulture);
            }
        }
        
        internal static string ServiceSelectionMessageNTService {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137494), resourceCulture);
            }
        }
        
        internal static string ProductRelatedDocumentClickableText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137461), resourceCulture);
            }
        }
        
        /// <summary>
        /// A label and its value are separate reads. Each can resolve in a different culture if
        /// resourceCulture changes between the two calls.
        /// </summary>
        internal static string MessageUsLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137385), resourceCulture);
            }
        }
        
        internal static string MessageUsValue {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137402), resourceCulture);
            }
        }
        
        internal static string MessageUsAccessibilityHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137355), resourceCulture);
            }
        }
        
        internal static string ContactUsClickableText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137360), resourceCulture);
            }
        }
        
        internal static string MemberFirstBadgingTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137337), resourceCulture);
            }
        }
        
        internal static string MemberFirstOpticalInfoDetailScreen {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137281), resourceCulture);
            }
        }
        
        internal static string MemberFirstOpticalInfoDetailScreenLink {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137254), resourceCulture);
            }
        }
        
        internal static string MemberFirstInfoDetailScreen {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137247), resourceCulture);
            }
        }
        
        internal static string MemberFirstInfoDetailScreenLink {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138235), resourceCulture);
            }
        }
        
        /// <summary>
        /// The value is plain text from the resources. Any heading layout or styling is applied by
        /// whatever consumes the string, not here.
        /// </summary>
        internal static string HospitalAndExtrasCoverPdfHeader {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138203), resourceCulture);
            }
        }
        
        internal static string ClaimAuthorityAvailableNonContributorMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138171), resourceCulture);
            }
        }
        
        internal static string ClaimAuthorityAvailableContributorMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138134), resourceCulture);
            }
        }
        
        internal static string ViewCoverHospital {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138060), resourceCulture);
            }
        }
        
        internal static string ViewCoverExtras {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138066), resourceCulture);
            }
        }
        
        /// <summary>
        /// A dialog that shows a title, a message and button texts reads several of these getters
        /// in turn. Each read uses resourceCulture as it stands at that moment, so a culture change
        /// between reads could mix languages in one dialog.
        /// </summary>
        internal static string ClaimSaveConfirmationTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138018), resourceCulture);
            }
        }
        
        internal static string ClaimSaveConfirmationMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137999), resourceCulture);
            }
        }
        
        internal static string ClaimSaveConfirmationSaveButtonText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137962), resourceCulture);
            }
        }
        
        internal static string ClaimSaveConfirmationDiscardButtonText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137934), resourceCulture);
            }
        }
        
        internal static string ClaimSaveProgressInfoLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137895), resourceCulture);
            }
        }
        
        internal static string ModalDismissConfirmationTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137868), resourceCulture);
            }
        }
        
        internal static string ModalDismissConfirmationMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137838), resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter does nothing besides the two lookups. It does no trimming, casing or length
        /// checks, so the resource entry appears exactly as it is stored.
        /// </summary>
        internal static string FeedbackTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137806), resourceCulture);
            }
        }
        
        internal static string FeedbackPageDescription {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137816), resourceCulture);
            }
        }
        
        internal static string FeedbackSubmittedSuccessMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137760), resourceCulture);
            }
        }
        
        internal static string FeedbackTypeLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137728), resourceCulture);
            }
        }
        
        internal static string FeedbackTypeOptionReportBug {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(137750), resourceCulture);
            }
        }
        
        internal static string FeedbackTypeOptionProvideFeedback {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138738), resourceCulture);
            }
        }
        
        internal static string FeedbackTypeOptionNewFeature {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138704), resourceCulture);
            }
        }
        
        /// <summary>
        /// A missing entry here yields null, not an empty string or a fallback message. A caller
        /// that lists this among other options should check for null before display.
        /// </summary>
        internal static string FeedbackTypeReportPayment {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138675), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138649), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionDigitalCard {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138604), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionExtrasUsage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138563), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionClaims {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138530), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionFindProvider {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138510), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionCover {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138476), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionPayments {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138441), resourceCulture);
            }
        }
        
        internal static string FeedbackFeatureOptionOther {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138411), resourceCulture);
            }
        }
        
        internal static string FeedbackDescriptionLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138416), resourceCulture);
            }
        }
        
        internal static string FeedbackSubDescriptionLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138399), resourceCulture);
            }
        }
        
        /// <summary>
        /// Title, label and subtitle are three independent lookups. Changing the integer on one
        /// leaves the other two untouched.
        /// </summary>
        internal static string FeedbackSystemDataTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138363), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemDataLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138307), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemDataSubtitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138283), resourceCulture);
            }
        }
        
        internal static string FeedbackDescriptionPlaceholder {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138288), resourceCulture);
            }
        }
        
        internal static string FeedbackNamePlaceholder {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138257), resourceCulture);
            }
        }
        
        internal static string FeedbackEmailPlaceholder {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139257), resourceCulture);
            }
        }
        
        internal static string FeedbackPhoneNumberPlaceholder {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139200), resourceCulture);
            }
        }
        
        internal static string FeedbackContactAccessibilityHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139169), resourceCulture);
            }
        }
        
        internal static string FeedbackContactDataError {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139136), resourceCulture);
            }
        }
        
        internal static string FeedbackTopBannerText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139119), resourceCulture);
            }
        }
        
        /// <summary>
        /// The member name is used exactly as it stands and plays no part in which text is fetched.
        /// </summary>
        internal static string FeedbackTpBannerAccessibilityHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139121), resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns only the fixed text of the resource entry and reads no device state.
        /// Any device value shown next to it has to be supplied by the caller.
        /// </summary>
        internal static string DeviceDetailsAppVersion {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139095), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsMemberNumber {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139071), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsCoverName {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(139013), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsOSVersion {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138990), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsMake {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138999), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsModel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138949), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsCarrier {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138922), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsNetwork {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138941), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsTotalDisk {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138880), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsFreeDisk {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138857), resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the text alone and formats or appends no number. If a size should
        /// appear with it, the caller joins the two.
        /// </summary>
        internal static string GbString {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138867), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsPowerMode {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138826), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsPermissions {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138835), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsApple {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138810), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsCamera {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138767), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsGallery {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(138771), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsLocation {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156134), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsStorage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156104), resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the other device labels, this one returns fixed text and makes no network check.
        /// Choosing between it and DeviceDetailsWifi is up to the caller.
        /// </summary>
        internal static string DeviceDetailsNoNetwork {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156115), resourceCulture);
            }
        }
        
        internal static string DeviceDetailsWifi {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156068), resourceCulture);
            }
        }
        
        internal static string FeedbackViewSystemDataText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156042), resourceCulture);
            }
        }
        
        /// <summary>
        /// Every caller that shows this message reads the same entry. Changing the resource text
        /// changes the message everywhere it is used at once.
        /// </summary>
        internal static string GenericRequiredFieldErrorText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156055), resourceCulture);
            }
        }
        
        internal static string GenericFreeTextFieldErrorText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156017), resourceCulture);
            }
        }
        
        internal static string FeedbackAlertTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155987), resourceCulture);
            }
        }
        
        internal static string FeedbackAlertMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155936), resourceCulture);
            }
        }
        
        internal static string RatingAlertTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155915), resourceCulture);
            }
        }
        
        internal static string RatingAlertMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155930), resourceCulture);
            }
        }
        
        internal static string RatingAlertPositiveButtonText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155887), resourceCulture);
            }
        }
        
        /// <summary>
        /// The name is used exactly as it stands, and the fetched text comes only from the integer
        /// below.
        /// </summary>
        internal static string RatingkAlertNegativeButtonText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155849), resourceCulture);
            }
        }
        
        /// <summary>
        /// A one-word member name like this can be confused with a type of the same name at call
        /// sites. Writing AppResources.View keeps the reference unambiguous.
        /// </summary>
        internal static string View {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155818), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemEmailLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155821), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemPackageVersionLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155828), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemPackageVersionNameLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155754), resourceCulture);
            }
        }
        
        internal static string FeedbackContactDetailsHeading {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155724), resourceCulture);
            }
        }
        
        internal static string FeedbackContactDetailsSubHeading {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155694), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemDeviceLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(155661), resourceCulture);
            }
        }
        
        internal static string FeedbackSystemBuildTypeLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156651), resourceCulture);
            }
        }
        
        internal static string FeedbackDetailsHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156662), resourceCulture);
            }
        }
        
        internal static string FeedbackSubmitButton {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156634), resourceCulture);
            }
        }
        
        internal static string FeedbackRequestCallbackLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156589), resourceCulture);
            }
        }
        
        internal static string FeedbackRequestCallbackName {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156552), resourceCulture);
            }
        }
        
        internal static string FeedbackRequestCallbackEmail {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156564), resourceCulture);
            }
        }
        
        internal static string FeedbackRequestCallbackContactNumber {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156535), resourceCulture);
            }
        }
        
        internal static string FeedbackNameHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156458), resourceCulture);
            }
        }
        
        internal static string FeedbackEmailHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156473), resourceCulture);
            }
        }
        
        internal static string FeedbackContactNumberHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156431), resourceCulture);
            }
        }
        
        /// <summary>
        /// The checked and unchecked states are separate getters. A caller picks one by the current
        /// state, because neither getter reads any state itself.
        /// </summary>
        internal static string CheckboxChecked {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156437), resourceCulture);
            }
        }
        
        internal static string CheckboxUnchecked {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156389), resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned text depends on resourceCulture. An identifier read through this property
        /// can therefore differ from one culture to another.
        /// </summary>
        internal static string ButtonAccessibilityIdentifier {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156363), resourceCulture);
            }
        }
        
        internal static string CheckboxAccessibilityIdentifier {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156373), resourceCulture);
            }
        }
        
        internal static string CheckboxChangeDescription {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156341), resourceCulture);
            }
        }
        
        internal static string TextSelectorAccessibilityHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156307), resourceCulture);
            }
        }
        
        internal static string SelectionAccessibilityText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156285), resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns the label only. It does no date handling, so any date shown with it
        /// is formatted and added by the caller.
        /// </summary>
        internal static string DigitalCardMemberSinceLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156250), resourceCulture);
            }
        }
        
        internal static string DigitalCardCoveredUntilLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156198), resourceCulture);
            }
        }
        
        internal static string CurrentlyPaidToLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156161), resourceCulture);
            }
        }
        
        internal static string DigitalCardAddErrorTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156180), resourceCulture);
            }
        }
        
        internal static string DigitalCardAddErrorMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157171), resourceCulture);
            }
        }
        
        internal static string HospitalQuestionTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157144), resourceCulture);
            }
        }
        
        internal static string HospitalQuestionYesDescription {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157090), resourceCulture);
            }
        }
        
        internal static string HospitalQuestionNoDescription {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157059), resourceCulture);
            }
        }
        
        /// <summary>
        /// The message is returned as stored. Deciding when no option counts as selected is left to
        /// the code that shows it.
        /// </summary>
        internal static string ClaimsNoOptionSelectedError {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157037), resourceCulture);
            }
        }
        
        internal static string AccidentQuestionTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157001), resourceCulture);
            }
        }
        
        internal static string AccidentTypeTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157011), resourceCulture);
            }
        }
        
        /// <summary>
        /// The accident-type options are six separate getters. A picker that lists them must read
        /// each one, since nothing here groups them into a collection or fixes their order.
        /// </summary>
        internal static string AccidentTypeCommonLawOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156961), resourceCulture);
            }
        }
        
        internal static string AccidentTypeCTPOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156941), resourceCulture);
            }
        }
        
        internal static string AccidentTypePublicLiabilityOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156951), resourceCulture);
            }
        }
        
        internal static string AccidentTypeMedicalNegligenceOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156917), resourceCulture);
            }
        }
        
        internal static string AccidentTypeWorkCoverOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156841), resourceCulture);
            }
        }
        
        internal static string AccidentTypeProductLiabilityOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156853), resourceCulture);
            }
        }
        
        /// <summary>
        /// This option text and its companion label below are fetched independently. Both must have
        /// entries, or the one without an entry reads as null.
        /// </summary>
        internal static string QuestionOtherOption {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156778), resourceCulture);
            }
        }
        
        internal static string QuestionOtherOptionTextLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156798), resourceCulture);
            }
        }
        
        internal static string AccidentClaimManagerTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156761), resourceCulture);
            }
        }
        
        internal static string AccidentClaimManagerHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156711), resourceCulture);
            }
        }
        
        internal static string AccidentHelpTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156686), resourceCulture);
            }
        }
        
        internal static string AccidentHelpMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(156700), resourceCulture);
            }
        }
        
        /// <summary>
        /// Title, subtitle, accessibility label and hint for the same menu item come from four
        /// separate lookups. Each one has to resolve for the item to read fully in every culture.
        /// </summary>
        internal static string PassiveCardMenuItemSubtitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157664), resourceCulture);
            }
        }
        
        internal static string PassiveCardMenuItemTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157644), resourceCulture);
            }
        }
        
        internal static string PassiveCardMenuItemAccessibilityLabel {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157611), resourceCulture);
            }
        }
        
        internal static string PassiveCardMenuItemAccessibilityHint {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157581), resourceCulture);
            }
        }
        
        internal static string ProviderNumberHintTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157536), resourceCulture);
            }
        }
        
        internal static string ProviderNumberHintDescription {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157512), resourceCulture);
            }
        }
        
        /// <summary>
        /// The title, message, clickable text and OK button for this error are four independent
        /// reads. Where the clickable text sits inside the message is up to the caller, which can
        /// find it only if both strings resolve in the same culture.
        /// </summary>
        internal static string HospitalOnlyClaimErrorTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157482), resourceCulture);
            }
        }
        
        internal static string HospitalOnlyClaimErrorMessage {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157494), resourceCulture);
            }
        }
        
        internal static string HospitalOnlyClaimErrorClickableText {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157456), resourceCulture);
            }
        }
        
        internal static string HospitalOnlyClaimErrorOkButton {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157428), resourceCulture);
            }
        }
        
        internal static string ClaimReviewInPatientTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157397), resourceCulture);
            }
        }
        
        /// <summary>
        /// To add a getter after this one, copy the same pattern with its own integer and a
        /// resource entry for the key that integer resolves to.
        /// </summary>
        internal static string ClaimReviewInjuryTitle {
            get {
                return ResourceManager.GetString(global::App.Claims.StringTable3.Get(157363), resourceCulture);
            }
        }
    }
}
