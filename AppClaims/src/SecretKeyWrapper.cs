using System.Text;
using Android.Content;
using Android.Util;
using Javax.Crypto;

namespace App.Claims
{
    /// <summary>
    /// This class provides a wrapper for a secret key we generate; it wraps it using a key derived
    /// from a custom key and stored salt.
    /// </summary>
    internal sealed class SecretKeyWrapper : IKeyWrapper
    {
        private const string TAG = "Bravavel.Mobile.Droid.Vault.Keys.Wrapper.ObfuscatingSecretKeyWrapper";

        private const string SHA_256 = "SHA-256";

        private const string WRAPPING_TYPE = "AES";

        private const string WRAPPING_TRANSFORMATION = "AES/ECB/PKCS5Padding";

        private readonly Context context;

        private readonly string customKey;

        private readonly ISaltGenerator saltBox;

        private readonly int saltBoxId;

        private readonly Cipher cipher;

        private byte[] wrapSalt;

        private ISecretKey wrapKey;

        /// <summary>
        /// Standard constructor accepts the size of the salt and the type of salt to source.
        /// </summary>
        public SecretKeyWrapper(
            Context context,
            int size,
            ISaltGenerator saltBox,
            string customKey)
        {
            // Holding the application context means the wrapper does not keep an activity alive.
            this.context = context.ApplicationContext;
            // One Cipher serves both Wrap and Unwrap, and each call initialises it again before
            // use.
            cipher = Cipher.GetInstance(WRAPPING_TRANSFORMATION);
            this.customKey = customKey; // required to re-creat wrapper key
            // The size argument is the salt number in SaltStorage, not a length; the salt itself
            // is always 512 bytes.
            saltBoxId = size;
            this.saltBox = saltBox;
        }

        /// <summary>
        /// Key storage type
        /// </summary>
        public KeyStorageKind KeyStorageType
        {
            get
            {
                return KeyStorageKind.Software;
            }
        }

        /// <summary>
        /// Wrap a secure key using a wrapping key that is generated from proxy components
        /// for more secure wrapping.
        /// </summary>
        public byte[] Wrap(ISecretKey secretKey)
        {
            // The wrap key is derived on first use, which reads salt or creates and stores it.
            cipher.Init(CipherMode.WrapMode, WrapKey(context));
            return cipher.Wrap(secretKey);
        }

        /// <summary>
        /// Unwrap a secure key using a wrapping key that is generated from proxy components
        /// for more secure wrapping.
        /// </summary>
        public ISecretKey Unwrap(byte[] bytes, string secretKeySpec)
        {
            cipher.Init(CipherMode.UnwrapMode, WrapKey(context));
            return (ISecretKey)cipher.Unwrap(
                bytes,
                secretKeySpec,
                KeyType.SecretKey);
        }

        /// <summary>
        /// Clears any cached key in this instance without clearing the
        /// underlying algorithm to generate the same bytes.
        /// </summary>
        public void ClearKey(Context context)
        {
            wrapKey = null;
            wrapSalt = null;
            // With null the stored salt is removed, so the next call derives a key from new salt.
            // Keys wrapped earlier unwrap only if saltBox produces the same bytes again, as
            // FixedSaltSource does.
            SaltStorage.SaveSalt(context, saltBoxId, null, 512);
        }

        /// <summary>
        /// Triggers generation of wrap key from supplied constant and salt if it's present.
        /// </summary>
        private ISecretKey WrapKey(Context ctx)
        {
            if (wrapKey == null)
            {
                byte[] salt = WrapSalt(ctx);
                try
                {
                    // The key depends on customKey and the salt together; changing either one
                    // leaves earlier wrapped keys unrecoverable.
                    wrapKey = DigestKeys.HashBytesToKey(
                            DigestKeys.ConcatBytes(Encoding.UTF8.GetBytes(customKey), salt), WRAPPING_TYPE, SHA_256);
                }
                catch (Java.IO.UnsupportedEncodingException ex)
                {
                    Log.Error(TAG, "Could not derive key: unsupported encoding.", ex);
                }
                catch (Java.Security.NoSuchAlgorithmException ex)
                {
                    Log.Error(TAG, "Could not derive key: no such algorithm.", ex);
                }
            }
            // If derivation failed, this logs and returns null, and wrapKey stays null so the next
            // call tries again.
            return wrapKey;
        }

        /// <summary>
        /// Retrieves wrap key salt from either the existing loaded source or salt storage;
        /// if no salt is stored, new salt is created and stored.
        /// </summary>
        private byte[] WrapSalt(Context ctx)
        {
            if (wrapSalt == null)
            {
                // 512 must match CacheAffectedSalt and ClearKey, or the stored salt is rejected as
                // the wrong size.
                wrapSalt = SaltStorage.LoadOrCreateSalt(ctx, saltBoxId, 512);

                if (wrapSalt == null)
                {
                    wrapSalt = CacheAffectedSalt(ctx);
                }
            }
            return wrapSalt;
        }

        /// <summary>
        /// Creates new salt and saves it to salt storage.
        /// </summary>
        private byte[] CacheAffectedSalt(Context ctx)
        {
            // The salt is saved before it is used so the same key can be derived again after a
            // restart.
            byte[] salt = saltBox.CreateSaltBytes(512);
            SaltStorage.SaveSalt(ctx, saltBoxId, salt, 512);
            return salt;
        }
    }
}
