// Stand-in for Mono.Android's java.security bindings (keys, digests, random, the key store and the security
// exceptions the app catches). The work is handed on to System.Security.Cryptography; the key store keeps keys in memory.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Android.Runtime;

namespace Java.Security
{
    public partial interface IKey : IJavaObject
    {
        string Algorithm { get; }

        byte[] GetEncoded();
    }

    [Register("java/security/GeneralSecurityException", DoNotGenerateAcw = true)]
    public partial class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException() { }
        public GeneralSecurityException(string message) : base(message) { }
    }

    public partial class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException(string message) : base(message) { }
    }

    public partial class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException(string message) : base(message) { }
    }

    public partial class NoSuchProviderException : GeneralSecurityException
    {
        public NoSuchProviderException(string message) : base(message) { }
    }

    public partial class UnrecoverableKeyException : GeneralSecurityException
    {
    }

    public partial class InvalidAlgorithmParameterException : GeneralSecurityException
    {
        public InvalidAlgorithmParameterException(string message) : base(message) { }
    }

    [Register("java/security/MessageDigest", DoNotGenerateAcw = true)]
    public partial class MessageDigest : Java.Lang.Object
    {
        private readonly IncrementalHash hash;

        private MessageDigest(HashAlgorithmName name) { hash = IncrementalHash.CreateHash(name); }

        public static MessageDigest GetInstance(string algorithm)
        {
            switch (algorithm?.ToUpperInvariant().Replace("-", string.Empty))
            {
                case "SHA256": return new MessageDigest(HashAlgorithmName.SHA256);
                case "SHA1": return new MessageDigest(HashAlgorithmName.SHA1);
                case "SHA384": return new MessageDigest(HashAlgorithmName.SHA384);
                case "SHA512": return new MessageDigest(HashAlgorithmName.SHA512);
                case "MD5": return new MessageDigest(HashAlgorithmName.MD5);
                default: throw new NoSuchAlgorithmException(algorithm);
            }
        }

        public void Update(byte[] input) => hash.AppendData(input);

        public byte[] Digest() => hash.GetHashAndReset();

        public byte[] Digest(byte[] input)
        {
            hash.AppendData(input);
            return hash.GetHashAndReset();
        }
    }

    [Register("java/security/SecureRandom", DoNotGenerateAcw = true)]
    public partial class SecureRandom : Java.Lang.Object
    {
        public void NextBytes(byte[] bytes) => RandomNumberGenerator.Fill(bytes);
    }

    /// <summary>A key store of one type ("AndroidKeyStore"): entries live in memory for the life of the process.</summary>
    [Register("java/security/KeyStore", DoNotGenerateAcw = true)]
    public partial class KeyStore : Java.Lang.Object
    {
        private static readonly Dictionary<string, Dictionary<string, IKey>> Stores = new Dictionary<string, Dictionary<string, IKey>>();

        private readonly Dictionary<string, IKey> entries;

        private KeyStore(Dictionary<string, IKey> entries) { this.entries = entries; }

        public partial interface ILoadStoreParameter : IJavaObject
        {
        }

        public static KeyStore GetInstance(string type)
        {
            lock (Stores)
            {
                // Any type name gets its own store, created on first use, where Java throws
                // KeyStoreException for an unknown type.
                if (!Stores.TryGetValue(type, out var entries))
                {
                    Stores[type] = entries = new Dictionary<string, IKey>();
                }
                return new KeyStore(entries);
            }
        }

        internal static void SetEntry(string type, string alias, IKey key)
        {
            var store = GetInstance(type);
            lock (store.entries) store.entries[alias] = key;
        }

        /// <summary>
        /// Loading does nothing, and the other methods work without it, whereas Java's KeyStore
        /// throws KeyStoreException when used before load.
        /// </summary>
        public void Load(ILoadStoreParameter param) { }

        public IKey GetKey(string alias, char[] password)
        {
            lock (entries) return entries.TryGetValue(alias, out var key) ? key : null;
        }

        public bool ContainsAlias(string alias)
        {
            lock (entries) return entries.ContainsKey(alias);
        }

        public void DeleteEntry(string alias)
        {
            lock (entries) entries.Remove(alias);
        }
    }
}

namespace Java.Security.Spec
{
    public partial interface IKeySpec : IJavaObject
    {
    }

    public partial interface IAlgorithmParameterSpec : IJavaObject
    {
    }

    public partial class InvalidKeySpecException : GeneralSecurityException
    {
    }
}

namespace Java.Security.Cert
{
    public partial class CertificateException : GeneralSecurityException
    {
        public CertificateException(string message) : base(message) { }
    }
}
