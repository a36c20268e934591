/*
 * Shared preferences that also manage a secret key: check whether it is available, set it, rekey
 * the storage or clear it.
 */
using Android.Content;

namespace App.Claims
{
    interface IKeyStoragePreferences : ISharedPreferences
    {
        bool IsKeyAvailable { get; }
        KeyStorageKind KeyStorageType { get; }
        void ClearStorage();
        void RekeyStorage(Javax.Crypto.ISecretKey key);
        void SetKey(Javax.Crypto.ISecretKey key);
    }
}
