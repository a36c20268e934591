/*
 * Wraps a secret key into bytes, and unwraps those bytes given the algorithm name.
 */
using Android.Content;
using Javax.Crypto;

namespace App.Claims
{
    interface IKeyWrapper
    {
        KeyStorageKind KeyStorageType { get; }

        byte[] Wrap(ISecretKey key);

        ISecretKey Unwrap(byte[] wrappedKey, string algorithm);

        void ClearKey(Context context);
    }
}
