/*
 * Holds one string constant whose value equals its own name.
 */
namespace App.Claims
{
    internal static class BiometricTypePin
    {
        public const string BiometricSettings = "BiometricSettings";
    }
}
