/*
 * Serves remote configuration values by key. Each key is first turned into an effective store key,
 * with a prefix added when redirection is on, and is then looked up in a case-insensitive
 * in-memory cache, then the insecure key store, then the default table. The text found is parsed
 * into strings, numbers, Uris, time spans, booleans, JSON lists or feature flags. New settings
 * arrive as RedirectSettingsChangedMessage on the shared messenger and are checked as a whole
 * against the key-to-type map built in the constructor; only a payload that passes every check is
 * written to both the cache and the store. A single-entry semaphore makes the string getters wait
 * while a payload is being applied.
 */
namespace App.Claims;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;

/// <summary>
/// Redirection Service Class.
/// </summary>
internal sealed class RedirectionService : RedirectionServiceBase, IRemoteConfiguration, IDisposable
{
    /// <summary>
    /// The dependencies are lazy, so each service is resolved on its first .Value access; the
    /// messenger is resolved at once by the constructor.
    /// </summary>
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<IInsecureKeyStore> insecureDataStore;
    private readonly Lazy<ISecureKeyStore> secureDataStore;
    private readonly Lazy<ISharedMessenger> sharedMessenger;

    /// <summary>
    /// Allows one holder at a time and is not re-entrant, so code that already holds it must not
    /// call GetStringInternalAsync.
    /// </summary>
    private readonly SemaphoreSlim semaphore = new(1);

    /// <summary>
    /// Keyed by the effective key, so "ChatLocale" and "chatlocale" share one entry; values written
    /// by the save methods replace what reads have cached.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> cache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Maps each accepted metadata key name to its expected ConfigurationMode; incoming keys
    /// missing from it are neither validated nor saved.
    /// </summary>
    private readonly ConfigValueMap dictionary = new();

    /// <summary>
    /// Null means the flag has not been read from the secure store yet; GetRedirectedValueAsync
    /// fills it on first use.
    /// </summary>
    private bool? isRedirectEnabled;

    /// <summary>
    /// Initializes a new instance of the <see cref="RedirectionService"/> class.
    /// </summary>
    /// <param name="loggingService">loggingService.</param>
    /// <param name="insecureDataStore">insecureDataStore.</param>
    /// <param name="secureDataStore">secureDataStore.</param>
    /// <param name="sharedMessenger">sharedMessenger.</param>
    public RedirectionService(
        Lazy<ILoggingService> loggingService,
        Lazy<IInsecureKeyStore> insecureDataStore,
        Lazy<ISecureKeyStore> secureDataStore,
        Lazy<ISharedMessenger> sharedMessenger)
    {
        this.loggingService = loggingService;
        this.insecureDataStore = insecureDataStore;
        this.secureDataStore = secureDataStore;
        this.sharedMessenger = sharedMessenger;

        // The type map is filled before the message registration below, so a settings message
        // handled right away is validated against the full map.
        this.InitialiseDictionary();

        // Every RedirectSettingsChangedMessage is routed to HandleAsync until UnregisterMessages
        // runs from Dispose or the finalizer.
        this.sharedMessenger.Value.Register<RedirectSettingsChangedMessage>(this, this.HandleAsync);
    }

    /// <summary>
    /// Finalizes the <see cref="RedirectionService"/> class.
    /// Destructor.
    /// </summary>
    ~RedirectionService()
    {
        // Unregisters here as well as in Dispose, so an instance that is never disposed is still
        // removed from the messenger when it is collected.
        this.UnregisterMessages();
    }

    /// <summary>
    /// Gets a value indicating whether this instance is redirect enabled.
    /// </summary>
    public bool IsRedirectEnabled => this.isRedirectEnabled ?? false;

    /// <summary>
    /// Unregisters from the message bus.
    /// </summary>
    public void Dispose()
    {
        // Dispose unregisters and then suppresses finalization, so the unregister call runs only
        // once on this path.
        this.UnregisterMessages();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// EnableRedirectionAsync.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>Task.</returns>
    public async Task EnableRedirectionAsync(bool value)
    {
        // The flag is persisted before the field is set and the message is sent, so listeners
        // never see a value that was not saved. The cache is left as it is; since it is keyed by
        // the effective key, turning redirection on or off makes later reads use a different set
        // of entries.
        await this.secureDataStore.Value.SaveBoolAsync(ResourceStrings.GetString(39670), value)
            .ConfigureAwait(false);

        this.isRedirectEnabled = value;

        this.sharedMessenger.Value.Send(new FeatureToggleMessage(value));
    }

    /// <summary>
    /// Gets a string array configuration value.
    /// </summary>
    /// <param name="featureKey">Name of the configuration value.</param>
    /// <returns>The configuration value.</returns>
    public async Task<string[]> GetStringArrayAsync(ConfigurationKeys featureKey) =>
        this.DefaultArrayValues[await this.GetRedirectedValueAsync(featureKey).ConfigureAwait(false)];

    /// <summary>
    /// Gets Uri.
    /// </summary>
    /// <param name="featureKey">Name of the configuration value.</param>
    /// <returns>The Uri, or null when the value is not a valid Uri.</returns>
    public async Task<Uri?> GetUriAsync(ConfigurationKeys featureKey)
    {
        // The Uri constructor throws on null, empty or relative text, and any such exception
        // becomes a null result.
        try
        {
            return new(await this.GetStringAsync(featureKey).ConfigureAwait(false));
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// GetTimespanAsync.
    /// </summary>
    /// <param name="featureKey">The key.</param>
    /// <returns>Task TimeSpan.</returns>
    public async Task<TimeSpan> GetTimespanAsync(ConfigurationKeys featureKey)
    {
        // The stored number is read as seconds; "90" gives 1 minute 30 seconds, and text that is
        // missing or not an int gives 0, which is TimeSpan.Zero.
        return TimeSpan.FromSeconds(await this.GetIntAsync(featureKey).ConfigureAwait(false));
    }

    /// <summary>
    /// GetStringAsync.
    /// </summary>
    /// <param name="featureKey">The key.</param>
    /// <returns>Task string.</returns>
    public Task<string> GetStringAsync(ConfigurationKeys featureKey) =>
        this.GetStringInternalAsync(featureKey);

    /// <summary>
    /// Gets a long.
    /// </summary>
    /// <param name="featureKey">The key.</param>
    /// <returns>Task long.</returns>
    public async Task<long> GetLongAsync(ConfigurationKeys featureKey)
    {
        // Text that does not parse as a long, such as "10MB", gives 0, so 0 cannot be told apart
        // from a real zero.
        return long.TryParse(await this.GetStringAsync(featureKey).ConfigureAwait(false), out var parsed)
            ? parsed
            : 0;
    }

    /// <summary>
    /// Gets a int.
    /// </summary>
    /// <param name="featureKey">The key.</param>
    /// <returns>Task int.</returns>
    public async Task<int> GetIntAsync(ConfigurationKeys featureKey)
    {
        // Same fallback as GetLongAsync: text that does not parse, or a value outside the int
        // range, gives 0.
        return int.TryParse(await this.GetStringAsync(featureKey).ConfigureAwait(false), out var parsed)
            ? parsed
            : 0;
    }

    /// <summary>
    /// Gets a boolean value.
    /// </summary>
    /// <param name="featureKey">The key.</param>
    /// <returns>Task boolean.</returns>
    public async Task<bool> GetBoolAsync(ConfigurationKeys featureKey)
    {
        var value = await this.GetStringAsync(featureKey).ConfigureAwait(false);

        // bool.TryParse accepts "true" in any letter case with surrounding spaces; any other text,
        // including "1", gives false.
        return bool.TryParse(value, out var result) && result;
    }

    /// <summary>
    /// GetWebRedirectUrlManageCoverAsync.
    /// </summary>
    /// <param name="featureKey">The key.</param>
    /// <returns>Task list of redirect urls.</returns>
    public async Task<List<WebRedirectUrl>> GetWebRedirectUrlManageCoverAsync(
        ConfigurationKeys featureKey)
    {
        // Reads the stored JSON and deserializes it into a list; a JSON error is logged and gives
        // an empty list.
        return this.ConvertJsonToList(
            (await this.GetStringAsync(featureKey).ConfigureAwait(false)));
    }

    /// <summary>
    /// Determines whether [is feature on asynchronous] [the specified feature key].
    /// </summary>
    /// <param name="featureKey">The feature key.</param>
    /// <param name="defaultValue">if set to <c>true</c> [default value].</param>
    /// <returns> Whether feature is on.
    /// </returns>
    public async Task<bool> IsFeatureOnAsync(CardFeature featureKey, bool defaultValue = true)
    {
        // Both bit masks are read from configuration; a missing value parses to 0, which means no
        // feature is toggled off and none is explicitly included.
        var toggle = await this.GetToggledItemsAsync().ConfigureAwait(false);
        var included = await this.GetIncludedItemsAsync().ConfigureAwait(false);
        // Every individual flag in featureKey must be on. A flag is on when it is not in the
        // toggled mask and is either in the included mask or is not Flag4 with defaultValue true.
        // Example: featureKey A|B with toggled mask B gives false. A featureKey of 0 has no flags,
        // so All returns true.
        return this.GetIndividualFeatures(featureKey)
            .All(e => !toggle.HasFlag(e) && (included.HasFlag(e) || ((e != CardFeature.Flag4) && defaultValue)));
    }

    /// <summary>
    /// Creates an enumeration of the single features contained in the given features.
    /// </summary>
    /// <param name="features">Features.</param>
    /// <returns>
    /// The single features.
    /// </returns>
    private IEnumerable<CardFeature> GetIndividualFeatures(CardFeature features) =>
        from CardFeature feature in Enum.GetValues(typeof(CardFeature))
        where feature != 0 && features.HasFlag(feature)
        select feature;

    /// <summary>
    /// A JsonException is logged and becomes an empty list rather than an error; other exceptions
    /// propagate to the caller.
    /// </summary>
    private List<WebRedirectUrl> ConvertJsonToList(string json)
    {
        try
        {
            return JsonConvert.DeserializeObject<List<WebRedirectUrl>>(
                json);
        }
        catch (JsonException ex)
        {
            this.loggingService.Value.LogHandledException(ex);
            return Enumerable.Empty<WebRedirectUrl>().ToList();
        }
    }

    /// <summary>
    /// Checks the whole payload before anything is saved. Each metadata entry is checked in its own
    /// thread-pool task, and the redirect list gets one more task. WhenAll waits for every task, so
    /// each failing check is logged, not only the first. The payload is accepted only if every
    /// result is true. With empty metadata, only the redirect check decides.
    /// </summary>
    private async Task<bool> TrySaveRedirectDataAsync(RedirectSettingsPayload settings)
    {
        var tasks = new List<Task<bool>>();

        foreach (var entry in settings.Metadata)
        {
            tasks.Add(Task.Run(() => this.ValidateRedirectMetadataAsync(entry)));
        }

        tasks.Add(Task.Run(() => this.TrySaveRedirectLogAsync(settings)));

        var results = await Task.WhenAll(tasks).ConfigureAwait(false);

        return results.All(result => result);
    }

    private async Task<bool> ValidateRedirectMetadataAsync(MetadataEntry entry)
    {
        // Keys not in the type map pass this check; SaveMetadataEntriesAsync skips them later, so
        // they do not block the payload.
        if (this.dictionary.ContainsKey(entry.Key) && !VerifyConfigDataType(entry.Value, this.dictionary[entry.Key]))
        {
            await this.loggingService.Value.LogHandledExceptionAsync(
                    new Exception(
                        ResourceStrings.GetString(39535) + entry.Key + ResourceStrings.GetString(39624) + entry.Value))
                .ConfigureAwait(false);
            // Logs the key and the bad value as a handled exception, then returns false, which
            // rejects the whole payload in TrySaveRedirectDataAsync.
            return false;
        }

        return true;
    }

    private async Task<bool> TrySaveRedirectLogAsync(RedirectSettingsPayload settings)
    {
        // Uses RedirectValidator.ValidateRedirects; a false result logs the key and the raw
        // redirect data, and that rejects the payload.
        if (RedirectValidator.ValidateRedirects(settings.GarvaRelWebRedirectUrlsData))
        {
            return true;
        }

        await this.loggingService.Value.LogHandledExceptionAsync(
                new Exception(
                    $"{ResourceStrings.GetString(39350)}{ConfigurationKeys.GarvaRelWebRedirectUrlsDataKey}{ResourceStrings.GetString(39404)}{settings.GarvaRelWebRedirectUrlsData}"))
            .ConfigureAwait(false);
        return false;
    }

    private static bool VerifyConfigDataType(string value, ConfigurationMode data)
    {
        // Uri mode accepts relative as well as absolute text, so most non-empty strings pass. Long
        // and Int need text that parses as that type, so "10MB" for MaxFileSize fails. String,
        // Enum, Json and any other mode only need text that is not whitespace.
        return data switch
        {
            ConfigurationMode.Uri => Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out _),
            ConfigurationMode.Long => long.TryParse(value, out _),
            ConfigurationMode.Int => int.TryParse(value, out _),
            _ => !string.IsNullOrWhiteSpace(value),
        };
    }

    /// <summary>
    /// Keys are stored as enum member names from ToString, so an incoming metadata key must match a
    /// member name exactly in order to be validated and saved.
    /// </summary>
    private void InitialiseDictionary()
    {
        this.dictionary.Add(ConfigurationKeys.ForgotLoginIdUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.OshcMedicalCertificateUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.PersonalInformationFormFileName.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.FeatureToggleBitwiseValue.ToString(), ConfigurationMode.Enum);
        this.dictionary.Add(ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(), ConfigurationMode.Enum);
        this.dictionary.Add(ConfigurationKeys.ClaimItemMessages.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.HealthShareUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.ExclusionsDescription.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.CoPaymentDescription.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.FederatedDomains.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.OrthodonticItems.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.Orange5060Ids.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.UltimateHealthCover.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.LivePersonAccountNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.LivePersonApplicationId.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.LivePersonCertPinning.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.MedicalSpecialtyCode.ToString(), ConfigurationMode.Int);
        this.dictionary.Add(ConfigurationKeys.HealthAdviceIntl.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.HealthAdviceAus.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.GoogleCorporatePhoneNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ForgotPasswordUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.BravavelPublicWebsite.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.OshcClaimFormUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.MemberFirstNonOpticalInfoUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.OpticalPartnershipUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.PersonalInformationFormUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.BravavelOshcOverseasPhoneNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.BravavelDefaultPhoneNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.PasswordRegex.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.FreeTextValidationRegex.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.InvalidPasswordText.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ChatPushAppId.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ChatEnvironment.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ChatLocale.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.OshcMedicalCertificateName.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.GoogleMapsStyleJson.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.MaxFileSize.ToString(), ConfigurationMode.Long);
        this.dictionary.Add(ConfigurationKeys.HighValueCustomerCoverAge.ToString(), ConfigurationMode.Int);
        this.dictionary.Add(ConfigurationKeys.ExtrasBannerMessages.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.FlextrasBannerMessages.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.SurveyTypeAndroidAlwaysOnForm.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.SurveyTypeIosAlwaysOnForm.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.IdTokenEndLifeTimeSeconds.ToString(), ConfigurationMode.Int);
        this.dictionary.Add(ConfigurationKeys.PrivacyPolicyUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.BravavelMFPWebPageUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.MemberFirstInfoUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.AppLockTimeout.ToString(), ConfigurationMode.Int);
        this.dictionary.Add(ConfigurationKeys.GoogleMapsAPIKey.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.GarvaRelWebRedirectUrlsDataKey.ToString(), ConfigurationMode.Json);
        this.dictionary.Add(ConfigurationKeys.ChatAppId.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ChatAppKey.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ChatApiKey.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.GoogleCorporateEmail.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.OSHCAdviceLineNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.OshcClaimFormFileName.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ClaimStepQuestionsAndAnswers.ToString(), ConfigurationMode.String);

        // The two question-and-answer keys are added as String here, yet their values are saved by
        // the dedicated methods below and not only through metadata.
        foreach (var item in new List<string>
                             { ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(),
                                 ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString() })
        {
            this.dictionary.Add(item, ConfigurationMode.String);
        }

        this.dictionary.Add(ConfigurationKeys.DirectDebitServiceAgreementUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.TermsAndConditionsUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.CodeOfConductUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.RequestCallbackUrl.ToString(), ConfigurationMode.Uri);
        this.dictionary.Add(ConfigurationKeys.BravavelOshcPhoneNumber.ToString(), ConfigurationMode.String);
        this.dictionary.Add(ConfigurationKeys.ChatSslPublicKey.ToString(), ConfigurationMode.String);
    }

    /// <summary>
    /// Read path under the semaphore: resolve the effective key, return a cached value only if it
    /// is non-empty, else read the insecure store, and fall back to DefaultValues when the stored
    /// text is null or whitespace. The result is cached with TryAdd, which leaves an existing entry
    /// unchanged.
    /// </summary>
    private async Task<string> GetStringInternalAsync(ConfigurationKeys featureKey)
    {
        // Waiting here makes reads queue behind SaveFeatureSettingsAsync while it applies a
        // payload.
        await this.semaphore.WaitAsync().ConfigureAwait(false);

        try
        {
            var key = await this.GetRedirectedValueAsync(featureKey).ConfigureAwait(false);
            // An empty cached value counts as a miss, so the store and default lookup are tried
            // again on each such read.
            if (this.cache.TryGetValue(key, out var result) && !string.IsNullOrEmpty(result))
            {
                return result;
            }

            result = await this.insecureDataStore.Value.GetStringAsync(key).ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(result))
            {
                result = this.DefaultValues[key];
            }

            this.cache.TryAdd(key, result);
            return result;
        }
        finally
        {
            // Released in finally, so a failed store read or default lookup does not leave later
            // readers blocked.
            this.semaphore.Release();
        }
    }

    /// <summary>
    /// Turns a configuration key into the string used for the cache and store lookups.
    /// </summary>
    private async Task<string> GetRedirectedValueAsync(ConfigurationKeys featureKey)
    {
        // The flag is read from the secure store only once; after that the field answers, and
        // EnableRedirectionAsync keeps it up to date.
        if (!this.isRedirectEnabled.HasValue)
        {
            var enabled = await this.secureDataStore.Value.GetBoolAsync(ResourceStrings.GetString(39801))
                .ConfigureAwait(false);
            // A missing stored flag becomes false, so redirection is off until it is explicitly
            // enabled.
            this.isRedirectEnabled = enabled.GetValueOrDefault(false);
        }

        var key = featureKey.ToString();
        // This key is never prefixed, so it resolves to the same entry whether redirection is on
        // or off.
        if (featureKey == ConfigurationKeys.Redirect_BffApiBaseUrl)
        {
            return key;
        }

        // With redirection on, a resource prefix is put before the key name, for example prefix +
        // "ChatLocale"; with it off, the bare name is used.
        return this.isRedirectEnabled.Value ? ResourceStrings.GetString(42020) + key : key;
    }

    /// <summary>
    /// The stored text is parsed as an int and cast to the flags enum; unparsable text gives 0,
    /// which is no flags.
    /// </summary>
    private async Task<CardFeature> GetIncludedItemsAsync() =>
        (CardFeature)await this.GetIntAsync(ConfigurationKeys.FeatureIncludedBitwiseValue).ConfigureAwait(false);

    private async Task<CardFeature> GetToggledItemsAsync() =>
        (CardFeature)await this.GetIntAsync(ConfigurationKeys.FeatureToggleBitwiseValue).ConfigureAwait(false);

    private void UnregisterMessages()
    {
        this.sharedMessenger.Value.Unregister<RedirectSettingsChangedMessage>(this);
    }

    /// <summary>
    /// Called by the messenger on each settings message; it is async void, so the messenger does
    /// not wait for the settings to be applied.
    /// </summary>
    private async void HandleAsync(object recipient, RedirectSettingsChangedMessage message)
    {
        await this.ApplyRedirectSettingsAsync(message.Settings).ConfigureAwait(false);
    }

    private async Task ApplyRedirectSettingsAsync(RedirectSettingsPayload settings)
    {
        // A message without a payload changes nothing.
        if (settings == null)
        {
            return;
        }

        // Nothing is written unless the whole payload passes validation, so a single bad entry
        // leaves all earlier settings in place.
        if (await this.TrySaveRedirectDataAsync(settings).ConfigureAwait(false))
        {
            await this.SaveFeatureSettingsAsync(settings).ConfigureAwait(false);
        }
    }

    private async Task SaveFeatureSettingsAsync(RedirectSettingsPayload settings)
    {
        try
        {
            // The previous masks are read before the semaphore is taken, because these reads
            // acquire the same non-re-entrant semaphore and would wait forever if it were already
            // held.
            var previousToggled = await this.GetToggledItemsAsync().ConfigureAwait(false);
            var previousIncluded = await this.GetIncludedItemsAsync().ConfigureAwait(false);

            // Held across every save below, so callers of the string getters wait until the whole
            // payload has been applied.
            await this.semaphore.WaitAsync().ConfigureAwait(false);

            await this.SaveMetadataEntriesAsync(settings).ConfigureAwait(false);
            await this.SaveWebRedirectUrlsAsync(settings).ConfigureAwait(false);
            await this.SaveFeatureFlagsAsync(settings, previousToggled, previousIncluded).ConfigureAwait(false);
            await this.SaveDigitalCardQuestionsAsync(settings).ConfigureAwait(false);
            await this.SaveOshcCardQuestionsAsync(settings).ConfigureAwait(false);
            await this.SaveExtrasBannerAsync(settings).ConfigureAwait(false);
            await this.SaveFlextrasBannerAsync(settings).ConfigureAwait(false);
        }
        finally
        {
            this.semaphore.Release();
        }
    }

    private async Task SaveMetadataEntriesAsync(RedirectSettingsPayload settings)
    {
        // Only keys in the type map are saved. Each value goes into the cache first and then into
        // the store, under the bare key name.
        foreach (var entry in settings.Metadata)
        {
            if (!this.dictionary.ContainsKey(entry.Key))
            {
                continue;
            }

            DictionaryExtensions.AddOrUpdateItem(this.cache, entry.Key, entry.Value);
            await this.insecureDataStore.Value.SaveStringAsync(entry.Key, entry.Value).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stores the redirect list as JSON text under its key, so GetWebRedirectUrlManageCoverAsync
    /// can read it back through the normal string path.
    /// </summary>
    private async Task SaveWebRedirectUrlsAsync(RedirectSettingsPayload settings)
    {
        if (!this.dictionary.ContainsKey(ConfigurationKeys.GarvaRelWebRedirectUrlsDataKey.ToString()))
        {
            return;
        }

        // When the list is present, it is serialized and written to both the cache and the store.
        // A JSON error skips both writes, so the old value stays.
        if (settings.GarvaRelWebRedirectUrlsData != null)
        {
            try
            {
                string result =
                    JsonConvert.SerializeObject(settings.GarvaRelWebRedirectUrlsData);
                DictionaryExtensions.AddOrUpdateItem(
                    this.cache,
                    ConfigurationKeys.GarvaRelWebRedirectUrlsDataKey.ToString(),
                    result);
                await this.insecureDataStore.Value.SaveStringAsync(
                        ConfigurationKeys.GarvaRelWebRedirectUrlsDataKey.ToString(), result)
                    .ConfigureAwait(false);
            }
            catch (JsonException)
            {
                // Json conversion error
            }
        }
        else
        {
            // A null list writes null to the store, but the cache entry is left as it was.
            await this.insecureDataStore.Value
                .SaveStringAsync(ConfigurationKeys.GarvaRelWebRedirectUrlsDataKey.ToString(), null)
                .ConfigureAwait(false);
        }
    }

    private async Task SaveFeatureFlagsAsync(
        RedirectSettingsPayload settings,
        CardFeature previousToggled,
        CardFeature previousIncluded)
    {
        // Both masks are written every time. The change message is sent only if a mask differs
        // from the value read before the semaphore was taken. Example: toggled stays 4 while
        // included goes from 1 to 3, so a message is sent.
        var toggled = settings.ToggledFeatures;
        var included = settings.IncludedFeatures;
        int toggledValue = (int)toggled;
        int includedValue = (int)included;
        var toggledChanged = toggled != previousToggled;
        var includedChanged = included != previousIncluded;

        // The cache holds the decimal text of the mask, which GetIntAsync parses back when it
        // reads the value.
        DictionaryExtensions.AddOrUpdateItem(
            this.cache,
            ConfigurationKeys.FeatureToggleBitwiseValue.ToString(),
            toggledValue.ToString());
        await this.insecureDataStore.Value.SaveIntAsync(ConfigurationKeys.FeatureToggleBitwiseValue.ToString(), toggledValue)
            .ConfigureAwait(false);

        DictionaryExtensions.AddOrUpdateItem(
            this.cache,
            ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(),
            includedValue.ToString());
        await this.insecureDataStore.Value.SaveIntAsync(ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(), includedValue)
            .ConfigureAwait(false);

        if (toggledChanged || includedChanged)
        {
            // The message carries both the old and the new masks, so receivers can work out which
            // features changed.
            this.sharedMessenger.Value.Send(new ChatMessage(this)
            {
                PreviousToggledFeatures = previousToggled,
                PreviousIncludedFeatures = previousIncluded,
                ToggledFeatures = toggled,
                IncludedFeatures = included,
            });
        }
    }

    private async Task SaveDigitalCardQuestionsAsync(RedirectSettingsPayload settings)
    {
        // Saved only when the payload carries non-empty text; an empty or null value keeps the
        // previous answer text.
        if (this.dictionary.ContainsKey(ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString()) &&
            !string.IsNullOrEmpty(settings.DigitalCardHelpQuestionAndAnswer))
        {
            DictionaryExtensions.AddOrUpdateItem(
                this.cache,
                ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(),
                settings.DigitalCardHelpQuestionAndAnswer);
            await this.insecureDataStore.Value.SaveStringAsync(
                    ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(),
                    settings.DigitalCardHelpQuestionAndAnswer)
                .ConfigureAwait(false);
        }
    }

    private async Task SaveOshcCardQuestionsAsync(RedirectSettingsPayload settings)
    {
        // A null or empty list leaves the stored value unchanged; otherwise the list is stored as
        // JSON text.
        if (this.dictionary.ContainsKey(ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString()) &&
            (settings.OshcDigitalCardQuestionsAndAnswers != null) && settings.OshcDigitalCardQuestionsAndAnswers.Any())
        {
            string oshcQuestionAndAnswers =
                JsonConvert.SerializeObject(settings.OshcDigitalCardQuestionsAndAnswers);
            DictionaryExtensions.AddOrUpdateItem(
                this.cache,
                ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString(),
                oshcQuestionAndAnswers);
            await this.insecureDataStore.Value.SaveStringAsync(
                    ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString(),
                    oshcQuestionAndAnswers)
                .ConfigureAwait(false);
        }
    }

    private async Task SaveExtrasBannerAsync(RedirectSettingsPayload settings)
    {
        // Same rule as the question savers: only non-empty banner text replaces the cached and
        // stored value.
        if (this.dictionary.ContainsKey(ConfigurationKeys.ExtrasBannerMessages.ToString()) &&
            !string.IsNullOrEmpty(settings.ExtrasBanner))
        {
            DictionaryExtensions.AddOrUpdateItem(
                this.cache,
                ConfigurationKeys.ExtrasBannerMessages.ToString(),
                settings.ExtrasBanner);
            await this.insecureDataStore.Value.SaveStringAsync(
                ConfigurationKeys.ExtrasBannerMessages.ToString(),
                settings.ExtrasBanner).ConfigureAwait(false);
        }
    }

    private async Task SaveFlextrasBannerAsync(RedirectSettingsPayload settings)
    {
        // Same rule as SaveExtrasBannerAsync, applied to the flextras banner key.
        if (this.dictionary.ContainsKey(ConfigurationKeys.FlextrasBannerMessages.ToString()) &&
            !string.IsNullOrEmpty(settings.FlextrasBanner))
        {
            DictionaryExtensions.AddOrUpdateItem(
                this.cache,
                ConfigurationKeys.FlextrasBannerMessages.ToString(),
                settings.FlextrasBanner);
            await this.insecureDataStore.Value.SaveStringAsync(
                ConfigurationKeys.FlextrasBannerMessages.ToString(),
                settings.FlextrasBanner).ConfigureAwait(false);
        }
    }
}
