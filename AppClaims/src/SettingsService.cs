/*
 * EnableBiometricId reuses the PreferenceKeys.AllowTouchId key, so both names read one stored
 * value.
 */
namespace App.Claims
{
    internal static class SettingsService
    {
        public const string EnableBiometricId = PreferenceKeys.AllowTouchId;
    }
}
