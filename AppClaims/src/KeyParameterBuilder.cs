/*
 * Chooses and builds the key storage for one key ID, and keeps facts about that key in a private
 * SharedPreferences file between runs. CreateStorage reads the SDK level recorded at the last
 * successful setup. If that level was below JellyBeanMr2 and the OS has since moved to that level
 * or later, InitExisting reads the key through storage built for the old level and saves it into
 * storage built for the current level. Otherwise, or when that copy fails, InitNew builds storage
 * for the current level. InitNew uses the keystore-backed wrapper only on a device that is not a
 * known model and has passed a one-time keystore probe; every other case gets SecretKeyWrapper.
 */
using Android.Content;
using Android.OS;
using Bravavel.Mobile.Droid.Vault.Keys.Storage;
using System;

namespace App.Claims;

/// <summary>
/// Internal factory producing a Key storage best suited to the calling
/// device &amp; OS combinations.
/// </summary>
internal sealed class KeyParameterBuilder
{
    private const string Tag = "Bravavel.Mobile.Droid.Vault.Keys.Storage.CompatSharedPrefKeyStorageFactory";
    /// <summary>
    /// Preference keys are these prefixes followed by the key ID, so each key ID keeps its own SDK
    /// record and probe result; for key ID k the SDK record is stored under
    /// "compatFactorySdkInt.k".
    /// </summary>
    private const string CompatFactoryIdPrefKeySdkInt = "compatFactorySdkInt.";
    private const string CompatFactoryIdPrefKeyKsTestState = "androidKeystoreTestState.";

    /// <summary>
    /// Entry point to Factory initialisation. A new Key storage relevant
    /// for the calling device &amp; OS combination will be provided.
    /// </summary>
    public static IKeyStore CreateStorage(Context context, BuildVersionCodes currentSdkInt,
        string preferenceFileId, string keyId, int keyStorageTypePref, string transformationSpec, string blockMode,
        ISaltGenerator saltGenerator)
    {
        IKeyStore keyStorage = null;
        // This is 0 when nothing has been recorded for this key ID yet, and HasCompatFactorySdkInt
        // treats 0 as no earlier setup.
        var compatFactorySdkInt = GetCompatFactorySdkInt(context, preferenceFileId, keyId);

        if (HasCompatFactorySdkInt(compatFactorySdkInt, currentSdkInt))
        {
            // A security failure while moving the old key is logged and swallowed, so a fresh
            // storage is built below instead.
            try
            {
                keyStorage = InitExisting(context, compatFactorySdkInt, currentSdkInt, preferenceFileId, keyId,
                    keyStorageTypePref, transformationSpec, blockMode, saltGenerator);
            }
            catch (Java.Security.GeneralSecurityException e)
            {
                Android.Util.Log.Error(nameof(KeyParameterBuilder), nameof(HasCompatFactorySdkInt), e);
                keyStorage = null;
            }
        }

        // Reached on a first run, when no migration applies, or when InitExisting returned null or
        // threw.
        if (keyStorage == null)
        {
            keyStorage = InitNew(context, currentSdkInt, preferenceFileId, keyId, keyStorageTypePref, transformationSpec,
                blockMode, saltGenerator);
        }

        // InitNew returns a newly constructed object, so the current level is recorded here; a
        // later call on the same OS level then finds the stored level equal to the current one and
        // skips migration.
        if (keyStorage != null)
        {
            SetCompatFactorySdkInt(context, currentSdkInt, preferenceFileId, keyId);
        }

        return keyStorage;
    }

    private static IKeyStore InitExisting(Context context, BuildVersionCodes compatSdkInt,
        BuildVersionCodes currentSdkInt, string preferenceFileId, string keyId, int keyStorageTypePref,
        string transformationSpec, string blockMode, ISaltGenerator saltGenerator)
    {
        // The storage for the previously recorded SDK level is rebuilt first, so the existing key
        // can be read the same way it was written.
        var currentKeychainKeyStorage = InitNew(context, compatSdkInt, preferenceFileId, keyId, keyStorageTypePref,
            transformationSpec, blockMode, saltGenerator);

        var oldKey = currentKeychainKeyStorage.LoadKey(context);
        if (oldKey != null)
        {
            var newKeychainKeyStorage = InitNew(context, currentSdkInt, preferenceFileId, keyId, keyStorageTypePref,
                transformationSpec, blockMode, saltGenerator);

            // Null is returned, and the caller builds new storage, when no old key exists or when
            // saving into the current-level storage reports failure.
            if (newKeychainKeyStorage.SaveKey(context, oldKey))
            {
                return newKeychainKeyStorage;
            }
        }

        return null;
    }

    private static IKeyStore InitNew(Context context, BuildVersionCodes sdkInt, string preferenceFileId,
        string keyId, int keyStorageTypePref, string transformationSpec, string blockMode, ISaltGenerator saltGenerator)
    {
        IKeyWrapper authenticatedKeyStorage = null;

        // The order of the checks matters: on a known device model the keystore probe is never run
        // and never recorded.
        if (!DeviceModels.IsKnownDevice() && DoesAndroidKeystoreFunc(context, preferenceFileId, keyId, sdkInt))
        {
            authenticatedKeyStorage = new KeystoreTestProbe(context, keyId);
        }
        else
        {
            authenticatedKeyStorage = new SecretKeyWrapper(context, keyStorageTypePref, saltGenerator, blockMode);
        }

        // Whichever wrapper was chosen is combined with the key ID and transformation spec in the
        // returned storage.
        return new ProtectedKeyStorage(authenticatedKeyStorage, preferenceFileId, keyId, transformationSpec);
    }

    private static bool DoesAndroidKeystoreFunc(Context context, string preferenceFileId, string keyId, BuildVersionCodes sdkInt)
    {
        var androidKeystoreState = GetAndroidTestState(context, preferenceFileId, keyId);
        // The probe runs at most once per key ID and preference file, and its result is saved, so
        // later calls only read the stored state.
        if (AndroidKeystoreTestState.Untested.Equals(androidKeystoreState))
        {
            androidKeystoreState = DoesAndroidKeystoreFunctionCorrectly(context, keyId, sdkInt);

            SetAndroidKeystoreState(context, preferenceFileId, keyId, androidKeystoreState);
        }

        return AndroidKeystoreTestState.Pass.Equals(androidKeystoreState);
    }

    private static AndroidKeystoreTestState DoesAndroidKeystoreFunctionCorrectly(Context context, string keyId,
        BuildVersionCodes sdkInt)
    {
        // Starting at Fail means every path that does not confirm the probe yields Fail; this
        // method never returns Untested, so a stored result is never probed again.
        var state = AndroidKeystoreTestState.Fail;

        try
        {
            var aks = new KeystoreTestProbe(context, keyId);

            state = aks.IsFunctional
                ? AndroidKeystoreTestState.Pass
                : AndroidKeystoreTestState.Fail;
        }
        catch (Java.Lang.Throwable e)
        {
            // Any Java throwable raised while constructing or querying the probe counts as a
            // failed keystore.
            Android.Util.Log.Error(nameof(KeyParameterBuilder), nameof(DoesAndroidKeystoreFunc), e);

            state = AndroidKeystoreTestState.Fail;
        }

        if (AndroidKeystoreTestState.Fail.Equals(state))
        {
            Android.Util.Log.Warn(nameof(KeyParameterBuilder), nameof(ConvertSdkVersionToString));
        }

        return state;
    }

    private static string ConvertSdkVersionToString(string keyId)
    {
        return $"{CompatFactoryIdPrefKeyKsTestState}{keyId}";
    }

    private static void SetAndroidKeystoreState(Context context, string prefsFileName, string keyId,
        AndroidKeystoreTestState androidKeystoreState)
    {
        // The state is stored by its enum name, such as "Pass", which GetAndroidTestState parses
        // back.
        var enumName = Enum.GetName(typeof(AndroidKeystoreTestState), androidKeystoreState);

        // Apply updates the in-memory preferences at once and writes them to disk in the
        // background.
        GetPreferences(context, prefsFileName)
            .Edit()
            .PutString(ConvertSdkVersionToString(keyId), enumName)
            .Apply();
    }

    private static AndroidKeystoreTestState GetAndroidTestState(Context context, string prefsFileName, string keyId)
    {
        // The name of Untested is the default, so a missing entry reads as Untested and leads the
        // caller to run the probe.
        var testStateAsString = Enum.GetName(typeof(AndroidKeystoreTestState),
            AndroidKeystoreTestState.Untested);

        var stateAsString = GetPreferences(context, prefsFileName)
            .GetString(ConvertSdkVersionToString(keyId), testStateAsString);

        AndroidKeystoreTestState state;
        try
        {
            // Text that is not an enum name, for example "Broken", fails TryParse and also maps to
            // Untested.
            state = Enum.TryParse(stateAsString, out AndroidKeystoreTestState aks) ? aks : AndroidKeystoreTestState.Untested;
        }
        catch (Java.Lang.IllegalArgumentException e)
        {
            Android.Util.Log.Error(nameof(KeyParameterBuilder), nameof(GetAndroidTestState), e);
            state = AndroidKeystoreTestState.Untested;
        }

        return state;
    }

    private static string ConvertKeyToString(string keyId)
    {
        return $"{CompatFactoryIdPrefKeySdkInt}{keyId}";
    }

    private static void SetCompatFactorySdkInt(Context context, BuildVersionCodes sdkInt, string prefsFileName, string keyId)
    {
        var compatFactorySdk = GetPreferences(context, prefsFileName)
            .Edit();

        // The SDK level is stored as its integer value, which GetCompatFactorySdkInt casts back to
        // the enum.
        compatFactorySdk.PutInt(ConvertKeyToString(keyId), (int)sdkInt);
        compatFactorySdk.Apply();
    }

    private static BuildVersionCodes GetCompatFactorySdkInt(Context context, string prefsFileName, string keyId)
    {
        var compatId = GetPreferences(context, prefsFileName)
            .GetInt(ConvertKeyToString(keyId), 0);

        return (BuildVersionCodes)compatId;
    }

    private static bool HasCompatFactorySdkInt(BuildVersionCodes compatFactorySdkInt, BuildVersionCodes currentSdkInt)
    {
        var hasArtifact = false;
        // All four conditions must hold: a level was recorded, the OS has been upgraded since, the
        // old level was below JellyBeanMr2, and the current level is at or above it. For example,
        // a recorded 17 with a current 23 qualifies, a recorded 18 with a current 23 does not, and
        // a recorded 0 never does.
        if (compatFactorySdkInt > 0
            && compatFactorySdkInt < currentSdkInt
            && compatFactorySdkInt < BuildVersionCodes.JellyBeanMr2
            && currentSdkInt >= BuildVersionCodes.JellyBeanMr2)
        {
            // Even when the levels qualify, known device models never take the migration path.
            hasArtifact = !DeviceModels.IsKnownDevice();
        }

        return hasArtifact;
    }

    /// <summary>
    /// Get a type <see cref="ISharedPreferences"/> vault for a particular meta-data file.
    /// This is effectively a record of named properties which might encompass the underlying PrefsFileName ID
    /// or Key ID.
    ///
    /// This meta-data might record whether this device was capable of using Hardware-backed key store
    /// via Android's KeyStore API or whether it was so broken, we needed to fallback to other methods.
    /// </summary>
    protected static ISharedPreferences GetPreferences(Context context, string prefsFileName)
    {
        // Private mode makes the file accessible only to this app.
        return context.GetSharedPreferences(prefsFileName, FileCreationMode.Private);
    }
}
