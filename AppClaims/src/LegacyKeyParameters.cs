/*
 * Keeps one authentication-bound secret key in the Android keystore, under the alias given by the
 * key ID, behind the IKeyStore operations. Loading, clearing, checking and generating each open
 * the keystore afresh and run under one instance lock, so calls on the same instance do not
 * overlap. The listed keystore, certificate, algorithm, provider and I/O exceptions are logged and
 * swallowed, so failures come back as a null key, as false, or as no effect rather than as
 * exceptions. The generation settings come from the constructor and are used only when a new key
 * is created.
 */
using Android.Content;
using Android.Runtime;
using Javax.Crypto;

namespace App.Claims;

internal sealed class LegacyKeyParameters : IKeyStore
{
    private const string Tag = "Bravavel.Mobile.Droid.Vault.Keys.Storage.KeychainAuthenticatedKeyStorage";

    /// <summary>
    /// Algorithm, block mode and padding are passed as strings to KeyGenerator and the key spec;
    /// _validityDuration is counted in seconds.
    /// </summary>
    private readonly string _algorithmType;
    private readonly int _validityDuration;
    private readonly string _blockMode;
    private readonly string _keyId;
    private readonly string _paddingScheme;
    /// <summary>
    /// Guards every keystore access made through this instance.
    /// </summary>
    private readonly object _lock = new object();

    public LegacyKeyParameters(string keyId, string algorithmType, string blockMode, string paddingScheme,
        int validityDuration)
    {
        _keyId = keyId;
        _algorithmType = algorithmType;
        _blockMode = blockMode;
        _paddingScheme = paddingScheme;
        _validityDuration = validityDuration;
    }

    /// <summary>
    /// Load the existing authentication-bound encryption/decryption key to some type consumer.
    /// </summary>
    public ISecretKey LoadKey(Context context)
    {
        ISecretKey retKey = null;

        lock (_lock)
        {
            try
            {
                var kStore = global::Java.Security.KeyStore.GetInstance(KeystoreTestProbe.AndroidKeystore);
                // The Android keystore must be loaded with a null parameter before its entries can
                // be read; no stream or password is involved.
                kStore.Load(null);
                // The key is looked up by alias with no password, and the Java key object is cast
                // to the ISecretKey interface.
                retKey = kStore.GetKey(_keyId, null).JavaCast<ISecretKey>();
            }
            catch (global::Java.Security.KeyStoreException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(LoadKey), e);
            }
            catch (global::Java.Security.Cert.CertificateException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(LoadKey), e);
            }
            catch (global::Java.Security.NoSuchAlgorithmException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(LoadKey), e);
            }
            catch (global::System.IO.IOException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(LoadKey), e);
            }
            catch (global::Java.Security.UnrecoverableKeyException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(LoadKey), e);
            }
        }

        // This is null when any of the caught exceptions occurred.
        return retKey;
    }

    /// <summary>
    /// Save a newly generated authentication-bound encryption/decryption key
    /// </summary>
    public bool SaveKey(Context context, ISecretKey key)
    {
        if (key != null)
        {
            throw new global::Java.Lang.IllegalArgumentException("Key must not be null.");
        }

        // The key is generated inside the keystore by InitNewKey, and its success flag is
        // returned.
        return InitNewKey();
    }

    /// <summary>
    /// Clear the existing authentication-bound encryption/decryption key from the device.
    /// </summary>
    public void ClearKey(Context context)
    {
        lock (_lock)
        {
            try
            {
                var kStore = global::Java.Security.KeyStore.GetInstance(KeystoreTestProbe.AndroidKeystore);
                kStore.Load(null);
                // Deletes the entry under the key ID alias; caught failures are only logged, so
                // the caller gets no sign that the key may still be there.
                kStore.DeleteEntry(_keyId);
            }
            catch (global::Java.Security.KeyStoreException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(ClearKey), e);
            }
            catch (global::Java.Security.Cert.CertificateException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(ClearKey), e);
            }
            catch (global::Java.Security.NoSuchAlgorithmException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(ClearKey), e);
            }
            catch (global::System.IO.IOException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(ClearKey), e);
            }
        }
    }

    /// <summary>
    /// Test whether or not a key has been saved to the device.
    /// </summary>
    public bool HasKey(Context context)
    {
        lock (_lock)
        {
            try
            {
                var kStore = global::Java.Security.KeyStore.GetInstance(KeystoreTestProbe.AndroidKeystore);
                kStore.Load(null);
                // Checks only that the alias exists, not whether the key can be used right now.
                return kStore.ContainsAlias(_keyId);
            }
            catch (global::Java.Security.KeyStoreException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(HasKey), e);
            }
            catch (global::Java.Security.Cert.CertificateException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(HasKey), e);
            }
            catch (global::Java.Security.NoSuchAlgorithmException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(HasKey), e);
            }
            catch (global::System.IO.IOException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(HasKey), e);
            }
        }

        // Reached only when one of the caught exceptions occurred.
        return false;
    }

    /// <summary>
    /// Get the type of storage used on the device.
    /// </summary>
    public KeyStorageKind KeyStorageType => KeyStorageKind.Keystore;

    private bool InitNewKey()
    {
        KeyGenerator keyGen = null;
        var initialised = false;

        lock (_lock)
        {
            try
            {
                var kStore = global::Java.Security.KeyStore.GetInstance(KeystoreTestProbe.AndroidKeystore);
                kStore.Load(null);

                // The generator comes from the Android keystore provider, so the key is created
                // and stored there under the key ID alias instead of being returned for storage
                // elsewhere.
                keyGen = KeyGenerator.GetInstance(_algorithmType, KeystoreTestProbe.AndroidKeystore);
                // The key may only encrypt and decrypt with the configured block mode and padding,
                // and it can be used only for _validityDuration seconds after the user
                // authenticates.
                keyGen.Init(new global::Android.Security.Keystore.KeyGenParameterSpec.Builder(_keyId,
                        global::Android.Security.Keystore.KeyStorePurpose.Encrypt | global::Android.Security.Keystore.KeyStorePurpose
                            .Decrypt)
                    .SetBlockModes(_blockMode)
                    .SetUserAuthenticationRequired(true)
                    .SetUserAuthenticationValidityDurationSeconds(_validityDuration)
                    .SetEncryptionPaddings(_paddingScheme)
                    .Build());

                // Success is reported only when GenerateKey returns a key; any caught exception
                // leaves initialised false.
                initialised = keyGen.GenerateKey() != null;
            }
            catch (global::Java.Security.KeyStoreException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(InitNewKey), e);
            }
            catch (global::Java.Security.Cert.CertificateException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(InitNewKey), e);
            }
            catch (global::Java.Security.NoSuchAlgorithmException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(InitNewKey), e);
            }
            catch (global::Java.Security.InvalidAlgorithmParameterException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(InitNewKey), e);
            }
            catch (global::Java.Security.NoSuchProviderException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(InitNewKey), e);
            }
            catch (global::System.IO.IOException e)
            {
                global::Android.Util.Log.Error(nameof(LegacyKeyParameters), nameof(InitNewKey), e);
            }
        }

        return initialised;
    }
}
