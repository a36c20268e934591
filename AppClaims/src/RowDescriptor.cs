/*
 * Twelve row kinds numbered 0 to 11 in declaration order; inserting a member shifts the values of
 * every member after it.
 */
namespace App.Claims
{
    public enum RowDescriptor
    {
        Language,
        Marketing,
        Biometric,
        ChangePassword,
        Tutorial,
        CrossBorderPreference,
        ChangeSignInDetails,
        ChangePin,
        BiometricId,
        UpdateContactDetails,
        CommunicationPreferences,
        MembershipCard,
    }
}
