/*
 * Where a secret key is kept; Software is zero, the default.
 */
namespace App.Claims
{
    enum KeyStorageKind
    {
        Software,
        Keystore,
        HardwareBacked,
        Biometric,
    }
}
