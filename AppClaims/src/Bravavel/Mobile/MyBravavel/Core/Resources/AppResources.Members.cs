/*
 * Adds error dialog titles and descriptions, occupation group names and assorted labels and values
 * to the partial AppResources class as static read-only properties. Each getter passes a literal
 * key equal to its own name, together with resourceCulture, to ResourceManager.GetString. That
 * call searches the given culture, then its parents, then the neutral resources, and returns null
 * if nothing matches. Nothing is cached or formatted here, so every read is a new GetString call.
 * Properties run in ordinal key order, with upper case before lower.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Resources {
    internal sealed partial class AppResources {
        /// <summary>
        /// Paired with ActionNotPermittedTitle only by name; each key is fetched on its own, so one
        /// can resolve while the other is null.
        /// </summary>
        internal static string ActionNotPermittedDescription {
            get {
                // A null resourceCulture makes GetString use the current thread's UI culture.
                return ResourceManager.GetString("ActionNotPermittedDescription", resourceCulture);
            }
        }

        internal static string ActionNotPermittedTitle {
            get {
                return ResourceManager.GetString("ActionNotPermittedTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Title and Description keys share a stem, as AddressUpdated does here; renaming the
        /// property leaves the literal key unchanged.
        /// </summary>
        internal static string AddressUpdatedDescription {
            get {
                return ResourceManager.GetString("AddressUpdatedDescription", resourceCulture);
            }
        }

        internal static string AddressUpdatedTitle {
            get {
                return ResourceManager.GetString("AddressUpdatedTitle", resourceCulture);
            }
        }

        /// <summary>
        /// First of eight OccupationGroup keys; ordinal order scatters them from here down to
        /// MedicineAndHealthOccupationGroup.
        /// </summary>
        internal static string AircraftAircrewOccupationGroup {
            get {
                return ResourceManager.GetString("AircraftAircrewOccupationGroup", resourceCulture);
            }
        }

        /// <summary>
        /// This pair has a different form: the title key is this key plus Title, not a shared stem
        /// with Description and Title.
        /// </summary>
        internal static string BcdGeneralErrorMessage {
            get {
                return ResourceManager.GetString("BcdGeneralErrorMessage", resourceCulture);
            }
        }

        internal static string BcdGeneralErrorMessageTitle {
            get {
                return ResourceManager.GetString("BcdGeneralErrorMessageTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The key text, including the lower-case "and", must match the resource entry exactly;
        /// GetString is case-sensitive unless ResourceManager.IgnoreCase is set.
        /// </summary>
        internal static string BuildingandEngineeringOccupationGroup {
            get {
                return ResourceManager.GetString("BuildingandEngineeringOccupationGroup", resourceCulture);
            }
        }

        /// <summary>
        /// GetString returns the stored value untouched, so any spaces in it reach the caller as
        /// they are.
        /// </summary>
        internal static string BulletWithSpaces {
            get {
                return ResourceManager.GetString("BulletWithSpaces", resourceCulture);
            }
        }

        /// <summary>
        /// Non-display values like this one still pass through culture lookup, so a
        /// culture-specific resource file could supply a different value.
        /// </summary>
        internal static string CallbackScheme {
            get {
                return ResourceManager.GetString("CallbackScheme", resourceCulture);
            }
        }

        /// <summary>
        /// This class has no ChemistDeliveryHomeScreenTitle key to pair with this description.
        /// </summary>
        internal static string ChemistDeliveryHomeScreenDescription {
            get {
                return ResourceManager.GetString("ChemistDeliveryHomeScreenDescription", resourceCulture);
            }
        }

        /// <summary>
        /// Returned raw; any format placeholders in the value are left for the caller to fill.
        /// </summary>
        internal static string ClaimDetailsLogMessage {
            get {
                return ResourceManager.GetString("ClaimDetailsLogMessage", resourceCulture);
            }
        }

        /// <summary>
        /// ClaimErrorDescription and ClaimErrorTitle resolve separately, like every other pair
        /// here.
        /// </summary>
        internal static string ClaimErrorDescription {
            get {
                return ResourceManager.GetString("ClaimErrorDescription", resourceCulture);
            }
        }

        internal static string ClaimErrorTitle {
            get {
                return ResourceManager.GetString("ClaimErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Sorts before ClaimsBankDetailsSeparator because ordinal comparison puts upper-case T
        /// ahead of lower-case s.
        /// </summary>
        internal static string ClaimTreatmentMissingDetailsDescription {
            get {
                return ResourceManager.GetString("ClaimTreatmentMissingDetailsDescription", resourceCulture);
            }
        }

        internal static string ClaimTreatmentMissingDetailsTitle {
            get {
                return ResourceManager.GetString("ClaimTreatmentMissingDetailsTitle", resourceCulture);
            }
        }

        internal static string ClaimsBankDetailsSeparator {
            get {
                return ResourceManager.GetString("ClaimsBankDetailsSeparator", resourceCulture);
            }
        }

        internal static string CleaningandHomecareOccupationGroup {
            get {
                return ResourceManager.GetString("CleaningandHomecareOccupationGroup", resourceCulture);
            }
        }

        /// <summary>
        /// ConnectionDenied has two single keys, MessageError and RootedError, and neither has a
        /// Title partner.
        /// </summary>
        internal static string ConnectionDeniedMessageError {
            get {
                return ResourceManager.GetString("ConnectionDeniedMessageError", resourceCulture);
            }
        }

        internal static string ConnectionDeniedRootedError {
            get {
                return ResourceManager.GetString("ConnectionDeniedRootedError", resourceCulture);
            }
        }

        /// <summary>
        /// ConnectionError and ConnectionNotSecure are each a Description and Title pair, sorted
        /// with Description first.
        /// </summary>
        internal static string ConnectionErrorDescription {
            get {
                return ResourceManager.GetString("ConnectionErrorDescription", resourceCulture);
            }
        }

        internal static string ConnectionErrorTitle {
            get {
                return ResourceManager.GetString("ConnectionErrorTitle", resourceCulture);
            }
        }

        internal static string ConnectionNotSecureDescription {
            get {
                return ResourceManager.GetString("ConnectionNotSecureDescription", resourceCulture);
            }
        }

        internal static string ConnectionNotSecureTitle {
            get {
                return ResourceManager.GetString("ConnectionNotSecureTitle", resourceCulture);
            }
        }

        /// <summary>
        /// GetString throws MissingManifestResourceException only when no usable resources exist at
        /// all, not for a single missing key.
        /// </summary>
        internal static string ContactDetailsErrorDescription {
            get {
                return ResourceManager.GetString("ContactDetailsErrorDescription", resourceCulture);
            }
        }

        internal static string ContactDetailsErrorTitle {
            get {
                return ResourceManager.GetString("ContactDetailsErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        /// CoreClaimSubmitError stands alone, without a Title or Description companion.
        /// </summary>
        internal static string CoreClaimSubmitError {
            get {
                return ResourceManager.GetString("CoreClaimSubmitError", resourceCulture);
            }
        }

        /// <summary>
        /// CouldNotOpenFile and CouldntLoadClaim spell the negation differently; each key must
        /// match its resource entry character for character.
        /// </summary>
        internal static string CouldNotOpenFileDescription {
            get {
                return ResourceManager.GetString("CouldNotOpenFileDescription", resourceCulture);
            }
        }

        internal static string CouldNotOpenFileTitle {
            get {
                return ResourceManager.GetString("CouldNotOpenFileTitle", resourceCulture);
            }
        }

        internal static string CouldntLoadClaimDescription {
            get {
                return ResourceManager.GetString("CouldntLoadClaimDescription", resourceCulture);
            }
        }

        internal static string CouldntLoadClaimTitle {
            get {
                return ResourceManager.GetString("CouldntLoadClaimTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Occupation group names vary with resourceCulture, just like the error text does.
        /// </summary>
        internal static string EarthMovingOccupationGroup {
            get {
                return ResourceManager.GetString("EarthMovingOccupationGroup", resourceCulture);
            }
        }

        internal static string EngineeringandTechOccupationGroup {
            get {
                return ResourceManager.GetString("EngineeringandTechOccupationGroup", resourceCulture);
            }
        }

        /// <summary>
        /// ErrorCode and ErrorType are short generic keys; the getters don't combine them with any
        /// error data.
        /// </summary>
        internal static string ErrorCode {
            get {
                return ResourceManager.GetString("ErrorCode", resourceCulture);
            }
        }

        internal static string ErrorType {
            get {
                return ResourceManager.GetString("ErrorType", resourceCulture);
            }
        }

        /// <summary>
        /// A single message key; this class has no title counterpart for it.
        /// </summary>
        internal static string ExtrasOrthodonticsMessage {
            get {
                return ResourceManager.GetString("ExtrasOrthodonticsMessage", resourceCulture);
            }
        }

        /// <summary>
        /// This code holds no size limit; it only returns the text.
        /// </summary>
        internal static string FileTooLargeDescription {
            get {
                return ResourceManager.GetString("FileTooLargeDescription", resourceCulture);
            }
        }

        internal static string FileTooLargeTitle {
            get {
                return ResourceManager.GetString("FileTooLargeTitle", resourceCulture);
            }
        }

        /// <summary>
        /// A single key with no title partner, unlike the SomethingWentWrong pair.
        /// </summary>
        internal static string GenericErrorMessage {
            get {
                return ResourceManager.GetString("GenericErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// The properties are static, so reading them needs no AppResources instance.
        /// </summary>
        internal static string IncorrectPinDescription {
            get {
                return ResourceManager.GetString("IncorrectPinDescription", resourceCulture);
            }
        }

        internal static string IncorrectPinTitle {
            get {
                return ResourceManager.GetString("IncorrectPinTitle", resourceCulture);
            }
        }

        /// <summary>
        /// No InvalidFileFormatDescription key exists; the two description keys below are
        /// InvalidFileOrImageFormatDescription and InvalidImageFormatDescription.
        /// </summary>
        internal static string InvalidFileFormatTitle {
            get {
                return ResourceManager.GetString("InvalidFileFormatTitle", resourceCulture);
            }
        }

        internal static string InvalidFileOrImageFormatDescription {
            get {
                return ResourceManager.GetString("InvalidFileOrImageFormatDescription", resourceCulture);
            }
        }

        internal static string InvalidImageFormatDescription {
            get {
                return ResourceManager.GetString("InvalidImageFormatDescription", resourceCulture);
            }
        }

        internal static string ItAndCommunicationsOccupationGroup {
            get {
                return ResourceManager.GetString("ItAndCommunicationsOccupationGroup", resourceCulture);
            }
        }

        internal static string LiftingorTrafficOccupationGroup {
            get {
                return ResourceManager.GetString("LiftingorTrafficOccupationGroup", resourceCulture);
            }
        }

        /// <summary>
        /// A label key whose getter works like the others, with no fallback text if the entry is
        /// missing.
        /// </summary>
        internal static string MainMenuUpliftChemistDeliveryLabel {
            get {
                return ResourceManager.GetString("MainMenuUpliftChemistDeliveryLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Here Dialog sits inside both keys, so the shared stem is ManageCoverErrorDialog rather
        /// than ManageCoverError.
        /// </summary>
        internal static string ManageCoverErrorDialogDescription {
            get {
                return ResourceManager.GetString("ManageCoverErrorDialogDescription", resourceCulture);
            }
        }

        internal static string ManageCoverErrorDialogTitle {
            get {
                return ResourceManager.GetString("ManageCoverErrorDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Last of the eight OccupationGroup keys.
        /// </summary>
        internal static string MedicineAndHealthOccupationGroup {
            get {
                return ResourceManager.GetString("MedicineAndHealthOccupationGroup", resourceCulture);
            }
        }

        /// <summary>
        /// Returned raw; this class inserts no limit or amount into the text.
        /// </summary>
        internal static string MembersFirstUltimateExcludedLimitMessage {
            get {
                return ResourceManager.GetString("MembersFirstUltimateExcludedLimitMessage", resourceCulture);
            }
        }

        /// <summary>
        /// The bare key Message returns whatever the entry holds, and its short name is matched
        /// exactly like the rest.
        /// </summary>
        internal static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }

        /// <summary>
        /// NetworkError and NoInternetConnection each form a Description and Title pair around the
        /// single NoFrequencyPaymentError key.
        /// </summary>
        internal static string NetworkErrorDescription {
            get {
                return ResourceManager.GetString("NetworkErrorDescription", resourceCulture);
            }
        }

        internal static string NetworkErrorTitle {
            get {
                return ResourceManager.GetString("NetworkErrorTitle", resourceCulture);
            }
        }

        internal static string NoFrequencyPaymentError {
            get {
                return ResourceManager.GetString("NoFrequencyPaymentError", resourceCulture);
            }
        }

        internal static string NoInternetConnectionDescription {
            get {
                return ResourceManager.GetString("NoInternetConnectionDescription", resourceCulture);
            }
        }

        internal static string NoInternetConnectionTitle {
            get {
                return ResourceManager.GetString("NoInternetConnectionTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Returned raw, like ClaimDetailsLogMessage; nothing here builds an exception from it.
        /// </summary>
        internal static string OIDMismatchExceptionMessage {
            get {
                return ResourceManager.GetString("OIDMismatchExceptionMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Upper-case PIN puts this pair before PaymentsCreditCardInputUrl in ordinal order.
        /// </summary>
        internal static string PINUpdatedDescription {
            get {
                return ResourceManager.GetString("PINUpdatedDescription", resourceCulture);
            }
        }

        internal static string PINUpdatedTitle {
            get {
                return ResourceManager.GetString("PINUpdatedTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The value is read through GetString on each access; this code neither checks nor parses
        /// it.
        /// </summary>
        internal static string PaymentsCreditCardInputUrl {
            get {
                return ResourceManager.GetString("PaymentsCreditCardInputUrl", resourceCulture);
            }
        }

        /// <summary>
        /// The PharmacyClaimProviderMissing pair, resolved independently like the others.
        /// </summary>
        internal static string PharmacyClaimProviderMissingDescription {
            get {
                return ResourceManager.GetString("PharmacyClaimProviderMissingDescription", resourceCulture);
            }
        }

        internal static string PharmacyClaimProviderMissingTitle {
            get {
                return ResourceManager.GetString("PharmacyClaimProviderMissingTitle", resourceCulture);
            }
        }

        /// <summary>
        /// A single value with no partner key; it is null if the entry is absent.
        /// </summary>
        internal static string PlaceholderDefault {
            get {
                return ResourceManager.GetString("PlaceholderDefault", resourceCulture);
            }
        }

        /// <summary>
        /// Returned as stored; any leading space in the suffix survives, since GetString doesn't
        /// trim.
        /// </summary>
        internal static string ProductSheetTextSuffix {
            get {
                return ResourceManager.GetString("ProductSheetTextSuffix", resourceCulture);
            }
        }

        /// <summary>
        /// This pair uses SubTitle and Title rather than Description and Title.
        /// </summary>
        internal static string RewardsSubTitle {
            get {
                return ResourceManager.GetString("RewardsSubTitle", resourceCulture);
            }
        }

        internal static string RewardsTitle {
            get {
                return ResourceManager.GetString("RewardsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The SignInError pair; both getters use the same resourceCulture, so they switch language
        /// together when it changes.
        /// </summary>
        internal static string SignInErrorDescription {
            get {
                return ResourceManager.GetString("SignInErrorDescription", resourceCulture);
            }
        }

        internal static string SignInErrorTitle {
            get {
                return ResourceManager.GetString("SignInErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The SomethingWentWrong pair; like GenericErrorMessage, its text comes only from the
        /// resource entry.
        /// </summary>
        internal static string SomethingWentWrongDescription {
            get {
                return ResourceManager.GetString("SomethingWentWrongDescription", resourceCulture);
            }
        }

        internal static string SomethingWentWrongTitle {
            get {
                return ResourceManager.GetString("SomethingWentWrongTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Last key in ordinal order.
        /// </summary>
        internal static string ValidationField {
            get {
                return ResourceManager.GetString("ValidationField", resourceCulture);
            }
        }
    }
}
