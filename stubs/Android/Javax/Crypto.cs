// Stand-in for Mono.Android's javax.crypto bindings (Cipher, KeyGenerator, SecretKeyFactory and the key specs, with
// Android.Security.Keystore's KeyGenParameterSpec builder).
// The crypto work is handed on to System.Security.Cryptography, so data is really encrypted.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.Runtime;
using Java.Security;
using Java.Security.Spec;
using Javax.Crypto.Spec;

namespace Javax.Crypto
{
    public partial interface ISecretKey : IKey
    {
    }

    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2,
        WrapMode = 3,
        UnwrapMode = 4,
    }

    public enum KeyType
    {
        PublicKey = 1,
        PrivateKey = 2,
        SecretKey = 3,
    }

    /// <summary>"AES/{CBC|ECB}/{PKCS5Padding|PKCS7Padding|NoPadding}" transformations, done by .NET's AES.</summary>
    [Register("javax/crypto/Cipher", DoNotGenerateAcw = true)]
    public partial class Cipher : Java.Lang.Object
    {
        private readonly System.Security.Cryptography.CipherMode blockMode;
        private readonly PaddingMode padding;
        private CipherMode mode;
        private byte[] key;
        private byte[] iv;

        private Cipher(System.Security.Cryptography.CipherMode blockMode, PaddingMode padding)
        {
            this.blockMode = blockMode;
            this.padding = padding;
        }

        public static Cipher GetInstance(string transformation)
        {
            var parts = (transformation ?? string.Empty).ToUpperInvariant().Split('/');
            if (parts[0] != "AES")
            {
                throw new NoSuchAlgorithmException(transformation);
            }
            // Any mode other than ECB, including GCM or none at all, gives CBC in this stub;
            // Android's Cipher runs GCM, throws NoSuchAlgorithmException for an unknown mode, and
            // treats a bare "AES" as ECB.
            var blockMode = parts.Length > 1 && parts[1] == "ECB" ? System.Security.Cryptography.CipherMode.ECB : System.Security.Cryptography.CipherMode.CBC;
            var padding = parts.Length > 2 && parts[2] == "NOPADDING" ? PaddingMode.None : PaddingMode.PKCS7;
            return new Cipher(blockMode, padding);
        }

        /// <summary>
        /// With no IV, decrypting in CBC mode throws InvalidAlgorithmParameterException here,
        /// whereas Java's two-argument init throws InvalidKeyException.
        /// </summary>
        public void Init(CipherMode opmode, IKey key) => Init(opmode, key, null);

        public void Init(CipherMode opmode, IKey key, IAlgorithmParameterSpec @params)
        {
            mode = opmode;
            this.key = key.GetEncoded();
            iv = (@params as IvParameterSpec)?.GetIV();
            if (iv == null && blockMode == System.Security.Cryptography.CipherMode.CBC)
            {
                if (opmode == CipherMode.DecryptMode || opmode == CipherMode.UnwrapMode)
                {
                    throw new InvalidAlgorithmParameterException("IV missing");
                }
                iv = RandomNumberGenerator.GetBytes(16);
            }
        }

        public byte[] GetIV() => iv == null ? null : (byte[])iv.Clone();

        public byte[] DoFinal(byte[] input) => Transform(input, mode == CipherMode.EncryptMode || mode == CipherMode.WrapMode);

        /// <summary>
        /// Wrap and Unwrap ignore the mode set by Init here; Java's Cipher throws
        /// IllegalStateException unless it was initialized for WRAP_MODE or UNWRAP_MODE.
        /// </summary>
        public byte[] Wrap(IKey key) => Transform(key.GetEncoded(), true);

        public IKey Unwrap(byte[] wrappedKey, string wrappedKeyAlgorithm, KeyType wrappedKeyType) => new SecretKeySpec(Transform(wrappedKey, false), wrappedKeyAlgorithm);

        private byte[] Transform(byte[] input, bool encrypt)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            if (blockMode == System.Security.Cryptography.CipherMode.ECB)
            {
                return encrypt ? aes.EncryptEcb(input, padding) : aes.DecryptEcb(input, padding);
            }
            return encrypt ? aes.EncryptCbc(input, iv, padding) : aes.DecryptCbc(input, iv, padding);
        }
    }

    [Register("javax/crypto/KeyGenerator", DoNotGenerateAcw = true)]
    public partial class KeyGenerator : Java.Lang.Object
    {
        private readonly string algorithm;
        private readonly string provider;
        private IAlgorithmParameterSpec spec;

        private KeyGenerator(string algorithm, string provider)
        {
            this.algorithm = algorithm;
            this.provider = provider;
        }

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            // Only AES is accepted here; Android's KeyGenerator also makes HMAC keys.
            if (!string.Equals(algorithm, "AES", StringComparison.OrdinalIgnoreCase))
            {
                throw new NoSuchAlgorithmException(algorithm);
            }
            return new KeyGenerator(algorithm, provider);
        }

        public void Init(IAlgorithmParameterSpec @params) { spec = @params; }

        /// <summary>A new random 256-bit key; a key store provider keeps it under the alias its parameters name.</summary>
        public ISecretKey GenerateKey()
        {
            // The key keeps its bytes even when a key store provider holds it, so GetEncoded
            // returns them; a key from Android's key store returns null from getEncoded.
            var key = new SecretKeySpec(RandomNumberGenerator.GetBytes(32), algorithm);
            if (spec is Android.Security.Keystore.KeyGenParameterSpec aliased && provider != null)
            {
                KeyStore.SetEntry(provider, aliased.KeystoreAlias, key);
            }
            return key;
        }
    }

    [Register("javax/crypto/SecretKeyFactory", DoNotGenerateAcw = true)]
    public partial class SecretKeyFactory : Java.Lang.Object
    {
        private readonly HashAlgorithmName prf;
        private readonly string algorithm;

        private SecretKeyFactory(string algorithm, HashAlgorithmName prf)
        {
            this.algorithm = algorithm;
            this.prf = prf;
        }

        public static SecretKeyFactory GetInstance(string algorithm)
        {
            switch (algorithm?.ToUpperInvariant())
            {
                case "PBKDF2WITHHMACSHA1": return new SecretKeyFactory(algorithm, HashAlgorithmName.SHA1);
                case "PBKDF2WITHHMACSHA256": return new SecretKeyFactory(algorithm, HashAlgorithmName.SHA256);
                default: throw new NoSuchAlgorithmException(algorithm);
            }
        }

        public ISecretKey GenerateSecret(IKeySpec keySpec)
        {
            if (!(keySpec is PBEKeySpec pbe))
            {
                throw new InvalidKeySpecException();
            }
            var password = Encoding.UTF8.GetBytes(pbe.Password);
            var bytes = Rfc2898DeriveBytes.Pbkdf2(password, pbe.Salt, pbe.IterationCount, prf, pbe.KeyLength / 8);
            return new SecretKeySpec(bytes, algorithm);
        }
    }
}

namespace Javax.Crypto.Spec
{
    [Register("javax/crypto/spec/SecretKeySpec", DoNotGenerateAcw = true)]
    public partial class SecretKeySpec : Java.Lang.Object, ISecretKey, IKeySpec
    {
        private readonly byte[] key;

        public SecretKeySpec(byte[] key, string algorithm)
        {
            this.key = (byte[])key.Clone();
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        public byte[] GetEncoded() => (byte[])key.Clone();
    }

    [Register("javax/crypto/spec/IvParameterSpec", DoNotGenerateAcw = true)]
    public partial class IvParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        private readonly byte[] iv;

        public IvParameterSpec(byte[] iv) { this.iv = (byte[])iv.Clone(); }

        public byte[] GetIV() => (byte[])iv.Clone();
    }

    [Register("javax/crypto/spec/PBEKeySpec", DoNotGenerateAcw = true)]
    public partial class PBEKeySpec : Java.Lang.Object, IKeySpec
    {
        public PBEKeySpec(char[] password, byte[] salt, int iterationCount, int keyLength)
        {
            Password = (char[])password.Clone();
            Salt = (byte[])salt.Clone();
            IterationCount = iterationCount;
            KeyLength = keyLength;
        }

        internal char[] Password { get; }
        internal byte[] Salt { get; }
        internal int IterationCount { get; }
        internal int KeyLength { get; }
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8,
    }

    public sealed partial class KeyGenParameterSpec
    {
        public KeyStorePurpose Purposes { get; private set; }
        public string[] BlockModes { get; private set; }
        public string[] EncryptionPaddings { get; private set; }
        public bool IsUserAuthenticationRequired { get; private set; }
        public int UserAuthenticationValidityDurationSeconds { get; private set; }

        public sealed partial class Builder : Java.Lang.Object
        {
            private readonly KeyGenParameterSpec spec = new KeyGenParameterSpec();

            public Builder(string keystoreAlias, KeyStorePurpose purposes) { spec.KeystoreAlias = keystoreAlias; spec.Purposes = purposes; }
            public Builder SetBlockModes(params string[] blockModes) { spec.BlockModes = blockModes; return this; }
            public Builder SetEncryptionPaddings(params string[] paddings) { spec.EncryptionPaddings = paddings; return this; }
            public Builder SetUserAuthenticationRequired(bool required) { spec.IsUserAuthenticationRequired = required; return this; }
            public Builder SetUserAuthenticationValidityDurationSeconds(int seconds) { spec.UserAuthenticationValidityDurationSeconds = seconds; return this; }
            /// <summary>
            /// Returns the builder's own spec, so setter calls made after Build still change it;
            /// Android's build() returns a new object.
            /// </summary>
            public KeyGenParameterSpec Build() => spec;
        }
    }
}
