/*
 * Loads, saves, clears and checks for a secret key, each call taking an Android Context.
 */
using Android.Content;
using Javax.Crypto;

namespace App.Claims
{
    interface IKeyStore
    {
        KeyStorageKind KeyStorageType { get; }

        ISecretKey LoadKey(Context context);

        /// <summary>
        /// Reports through its bool whether the key was saved.
        /// </summary>
        bool SaveKey(Context context, ISecretKey key);

        void ClearKey(Context context);

        bool HasKey(Context context);
    }
}
