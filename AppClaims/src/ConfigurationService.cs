/*
 * Serves configuration values from an in-memory cache, a secure store and the base class's default
 * tables, and replaces them when a validated configuration message arrives. Reads go through
 * GetValidatedStringAsync, which checks the cache, then secure storage, then StringSettings, and
 * caches the first answer. Writes start in HandleAsync: the payload is validated item by item,
 * then saved to cache and storage, and a change message is sent if the feature masks moved. A
 * single SemaphoreSlim serialises each cache read-through against each batch save. A persisted
 * redirect flag, loaded lazily, decides whether lookup keys get a fixed URL prefix.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Registers for ValueHolder messages on construction and unregisters from the messenger on
    /// Dispose or finalization.
    /// </summary>
    internal sealed class ConfigurationService : ConfigurationMapBase, IConfigurationService, IDisposable
    {
        /// <summary>
        /// Used to log JSON failures, failed validations and exceptions from message handling.
        /// </summary>
        private readonly System.Lazy<IExceptionLogger> loggingService;
        /// <summary>
        /// Used by the code as the secure key/value store: GetStringAsync on reads, SaveStringAsync
        /// and SaveIntAsync on saves.
        /// </summary>
        private readonly System.Lazy<IEventPublisher> applicationSecureStorageService;
        /// <summary>
        /// Only read and written for the redirect bypass flag.
        /// </summary>
        private readonly System.Lazy<IStorageService> applicationStorageService;
        private readonly System.Lazy<IMessenger> messenger;
        /// <summary>
        /// Count of one makes it a mutex for cache read-through and batch saves; it is not
        /// reentrant, so code holding it must not call GetStringAsync or anything built on it.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Case-insensitive keys, so "maxfilesize" and "MaxFileSize" share one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> cachedConfiguration =
            new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps key names to a ConfigurationGroup; it picks the format check in validation and also
        /// decides which incoming keys are saved at all.
        /// </summary>
        private readonly PageRegistry configurationValidationRule = new PageRegistry();
        /// <summary>
        /// Null means not yet read from storage; LoadStringAsync fills it on first use and
        /// EnableRedirectionAsync overwrites it.
        /// </summary>
        private bool? isRedirectEnabled;

        public ConfigurationService(
            System.Lazy<IExceptionLogger> loggingService,
            System.Lazy<IEventPublisher> applicationSecureStorageService,
            System.Lazy<IStorageService> applicationStorageService,
            System.Lazy<IMessenger> messenger)
        {
            this.loggingService = loggingService;
            this.applicationSecureStorageService = applicationSecureStorageService;
            this.applicationStorageService = applicationStorageService;
            this.messenger = messenger;

            // Rules are filled before registering, because a message handled right after
            // registration validates and filters against them.
            this.InitializeRules();

            this.messenger.Value.Register<ValueHolder>(
                this,
                (recipient, message) => this.HandleAsync(recipient, message));
        }

        /// <summary>
        /// Reports false until a lookup or EnableRedirectionAsync has set the flag, even when
        /// storage holds true.
        /// </summary>
        public bool IsRedirectEnabled => this.isRedirectEnabled ?? false;

        ~ConfigurationService()
        {
            // Only runs if Dispose was not called, since Dispose suppresses finalization.
            this.UnRegisterMessenger();
        }

        public void Dispose()
        {
            this.UnRegisterMessenger();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Persists first, then updates the in-memory flag, then broadcasts a FlagWrapper; if the
        /// save throws, neither the flag nor listeners change.
        /// </summary>
        public async Task EnableRedirectionAsync(bool enabled)
        {
            await this.applicationStorageService.Value.SaveBoolAsync(
                ConfigurationKeys.Redirect_ByPassFeatureFlagKey.ToString(),
                enabled).ConfigureAwait(false);
            this.isRedirectEnabled = enabled;
            this.messenger.Value.Send(new FlagWrapper(enabled));
        }

        /// <summary>
        /// Indexes ArraySettings by the key string from LoadStringAsync, which carries the redirect
        /// prefix when redirection is on; neither the cache nor storage is consulted.
        /// </summary>
        public async Task<string[]> GetStringArrayAsync(ConfigurationKeys key)
        {
            string simplifiedArrayString = await this.LoadStringAsync(key).ConfigureAwait(false);
            return this.ArraySettings[simplifiedArrayString];
        }

        /// <summary>
        /// Any exception, from the lookup or from the Uri constructor (null or relative text),
        /// yields null.
        /// </summary>
        public async Task<Uri> GetUriAsync(ConfigurationKeys key)
        {
            try
            {
                string uriString = await this.GetStringAsync(key).ConfigureAwait(false);
                return new Uri(uriString);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The stored number is read as seconds: "30" gives 30 seconds, while a missing or
        /// non-numeric value gives TimeSpan.Zero.
        /// </summary>
        public async Task<TimeSpan> GetTimespanAsync(ConfigurationKeys key)
        {
            int timeout = await this.GetIntAsync(key).ConfigureAwait(false);
            return TimeSpan.FromSeconds(timeout);
        }

        public Task<string> GetStringAsync(ConfigurationKeys key)
        {
            return this.GetValidatedStringAsync(key);
        }

        public async Task<long> GetLongAsync(ConfigurationKeys key)
        {
            string value = await this.GetStringAsync(key).ConfigureAwait(false);
            // Null, empty or non-numeric text gives 0 rather than an exception.
            return long.TryParse(value, out long result) ? result : 0;
        }

        public async Task<int> GetIntAsync(ConfigurationKeys key)
        {
            string value = await this.GetStringAsync(key).ConfigureAwait(false);
            return int.TryParse(value, out int result) ? result : default;
        }

        /// <summary>
        /// Reads only the cache under the raw flag name, with no storage or default fallback and no
        /// semaphore, so a value not yet cached gives 0.
        /// </summary>
        public Task<int> GetValueForFlagAsync(string flag)
        {
            return Task.FromResult(this.cachedConfiguration.TryGetValue(flag, out string value) && int.TryParse(value, out int result) ? result : default);
        }

        public async Task<bool> GetBoolAsync(ConfigurationKeys key)
        {
            var valueString = await this.GetStringAsync(key).ConfigureAwait(false);
            // bool.TryParse ignores case, so "True" and "true" work; anything else, including
            // null, gives false.
            return bool.TryParse(valueString, out bool value) ? value : false;
        }

        public async Task<List<RedirectUrlData>> GetWebRedirectUrlManageCoverAsync(ConfigurationKeys key)
        {
            string manageCoverValue = await this.GetStringAsync(key).ConfigureAwait(false);
            // Malformed JSON is logged and gives an empty list.
            return this.DeserializeWebRedirectUrlManageCoverModel(manageCoverValue);
        }

        /// <summary>
        /// A feature is on when each of its bits is off in the toggle mask and is either in the
        /// included mask or, when enabled is true, is not Digital. Example: a two-bit feature with
        /// neither bit toggled, one bit included and enabled false fails on the other bit; with
        /// enabled true and that bit not Digital it passes. A value with no bits set gives no
        /// toggles, so All returns true.
        /// </summary>
        public async Task<bool> IsFeatureOnAsync(CardFlags feature, bool enabled = true)
        {
            CardFlags toggledFeatures = await this.GetFeatureToggleValueAsync().ConfigureAwait(false);
            CardFlags includedFeatures = await this.GetIncludedFeaturesAsync().ConfigureAwait(false);
            return this.GetPermutatedToggles(feature)
                       .All(toggle => !toggledFeatures.HasFlag(toggle)
                                      && (includedFeatures.HasFlag(toggle)
                                          || (toggle != CardFlags.Digital && enabled)));
        }

        /// <summary>
        /// Holds the semaphore for the whole read-through so that two callers cannot both miss the
        /// cache and load the same key at once.
        /// </summary>
        private async Task<string> GetValidatedStringAsync(ConfigurationKeys key)
        {
            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

                // The cache key is the prefixed string when redirection is on, so values cached
                // under raw names by saves are not found here then.
                string keyString = await this.LoadStringAsync(key).ConfigureAwait(false);

                // An empty cached string counts as a miss, so storage and defaults are tried
                // again.
                if (this.cachedConfiguration.TryGetValue(keyString, out string cachedValue)
                    && !string.IsNullOrEmpty(cachedValue))
                {
                    return cachedValue;
                }

                string storedValue = await this.applicationSecureStorageService.Value
                                               .GetStringAsync(keyString)
                                               .ConfigureAwait(false);
                // A blank stored value falls back to the built-in default for the same key string.
                string value = string.IsNullOrWhiteSpace(storedValue) ? this.StringSettings[keyString] : storedValue;
                // TryAdd leaves an existing entry alone, so a value saved by a concurrent batch is
                // not replaced by this read.
                this.cachedConfiguration.TryAdd(keyString, value);
                return value;
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Yields each nonzero defined CardFlags member whose bits are all present in toggle,
        /// including any combined members.
        /// </summary>
        private IEnumerable<CardFlags> GetPermutatedToggles(CardFlags toggle)
        {
            return Enum.GetValues(typeof(CardFlags))
                       .Cast<CardFlags>()
                       .Where(t => t != 0 && toggle.HasFlag(t));
        }

        private List<RedirectUrlData> DeserializeWebRedirectUrlManageCoverModel(string manageCoverValue)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<RedirectUrlData>>(manageCoverValue);
            }
            catch (JsonException exception)
            {
                this.loggingService.Value.LogHandledException(exception);
                return Enumerable.Empty<RedirectUrlData>().ToList();
            }
        }

        /// <summary>
        /// All checks run in parallel on the thread pool and Task.WhenAll waits for every one, so
        /// every invalid item gets its own log entry before the combined result is returned.
        /// </summary>
        private async Task<bool> ValidateConfigurationAsync(CardConfiguration configuration)
        {
            var checks = new List<Task<bool>>();

            foreach (var item in configuration.Metadata)
            {
                checks.Add(Task.Run(async () =>
                {
                    // Keys without a rule pass here; SaveMetadataPairsAsync later skips them.
                    if (!this.configurationValidationRule.ContainsKey(item.Key)
                        || ValidateConfigurationValueBasedOnValidationRule(item.Value, this.configurationValidationRule[item.Key]))
                    {
                        return true;
                    }

                    await this.loggingService.Value.LogHandledExceptionAsync(
                            new Exception($"The configuration {item.Key} value {item.Value} is invalid value according to its type"))
                        .ConfigureAwait(false);
                    return false;
                }));
            }

            // The redirect URL data is checked separately from the metadata pairs, and a failure
            // here also rejects the whole batch.
            checks.Add(Task.Run(async () =>
            {
                if (RedirectValidator.ValidateRedirects(configuration.MyBravavelWebRedirectUrlsData))
                {
                    return true;
                }

                await this.loggingService.Value.LogHandledExceptionAsync(
                        new Exception($"The configuration {ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString()} failed to validate with value {configuration.MyBravavelWebRedirectUrlsData}"))
                    .ConfigureAwait(false);
                return false;
            }));

            // One false result makes the method return false, and SaveConfigurationAsync then
            // saves nothing from the payload.
            bool[] results = await Task.WhenAll(checks).ConfigureAwait(false);
            return results.All(result => result);
        }

        /// <summary>
        /// Claims values must form a relative or absolute URI, Networking a long, Benefits an int;
        /// every other group, Security and Diagnostics included, only needs non-blank text. For
        /// example AppLockTimeout is Benefits, so "300" passes and "5m" fails.
        /// </summary>
        private static bool ValidateConfigurationValueBasedOnValidationRule(string value, ConfigurationGroup validationType)
        {
            return validationType switch
            {
                ConfigurationGroup.Claims => Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out _),
                ConfigurationGroup.Networking => long.TryParse(value, out _),
                ConfigurationGroup.Benefits => int.TryParse(value, out _),
                _ => !string.IsNullOrWhiteSpace(value)
            };
        }

        /// <summary>
        /// Each key listed here is both validated and accepted for saving; a new server key is not
        /// saved until it is added with a group.
        /// </summary>
        private void InitializeRules()
        {
            var rules = this.configurationValidationRule;
            rules.Add(ConfigurationKeys.ForgotLoginIdUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.ForgotPasswordUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.BravavelPublicWebsite.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.OshcClaimFormUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.OshcMedicalCertificateUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.TermsAndConditionsUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.CodeOfConductUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.PrivacyPolicyUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.BravavelMFPWebPageUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.MemberFirstInfoUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.MemberFirstNonOpticalInfoUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.OpticalPartnershipUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.PersonalInformationFormUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.DirectDebitServiceAgreementUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.RequestCallbackUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.BravavelOshcPhoneNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.BravavelOshcOverseasPhoneNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.BravavelDefaultPhoneNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.HealthAdviceIntl.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.HealthAdviceAus.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.GoogleCorporatePhoneNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.GoogleCorporateEmail.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.OSHCAdviceLineNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.OshcClaimFormFileName.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.OshcMedicalCertificateName.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.GoogleMapsStyleJson.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.MaxFileSize.ToString(), ConfigurationGroup.Networking);
            rules.Add(ConfigurationKeys.AppLockTimeout.ToString(), ConfigurationGroup.Benefits);
            rules.Add(ConfigurationKeys.GoogleMapsAPIKey.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString(), ConfigurationGroup.Security);
            rules.Add(ConfigurationKeys.PasswordRegex.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.FreeTextValidationRegex.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.InvalidPasswordText.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.ClaimStepQuestionsAndAnswers.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.PersonalInformationFormFileName.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.FeatureToggleBitwiseValue.ToString(), ConfigurationGroup.Diagnostics);
            rules.Add(ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(), ConfigurationGroup.Diagnostics);
            rules.Add(ConfigurationKeys.HighValueCustomerCoverAge.ToString(), ConfigurationGroup.Benefits);
            rules.Add(ConfigurationKeys.ExtrasBannerMessages.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.FlextrasBannerMessages.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.Orange5060Ids.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.UltimateHealthCover.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.LivePersonAccountNumber.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.LivePersonApplicationId.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.LivePersonCertPinning.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.MedicalSpecialtyCode.ToString(), ConfigurationGroup.Benefits);
            rules.Add(ConfigurationKeys.ClaimItemMessages.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.HealthShareUrl.ToString(), ConfigurationGroup.Claims);
            rules.Add(ConfigurationKeys.ExclusionsDescription.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.CoPaymentDescription.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.FederatedDomains.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.OrthodonticItems.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.SurveyTypeAndroidAlwaysOnForm.ToString(), ConfigurationGroup.General);
            rules.Add(ConfigurationKeys.SurveyTypeIosAlwaysOnForm.ToString(), ConfigurationGroup.General);
        }

        /// <summary>
        /// Reads the stored redirect flag at most once per instance; a missing stored value counts
        /// as false.
        /// </summary>
        private async Task<string> LoadStringAsync(ConfigurationKeys key)
        {
            if (this.isRedirectEnabled == null)
            {
                this.isRedirectEnabled = await this.applicationStorageService.Value
                                     .GetBoolAsync(ConfigurationKeys.Redirect_ByPassFeatureFlagKey.ToString())
                                     .ConfigureAwait(false) ?? false;
            }

            string keyString = key.ToString();

            // This key is never prefixed, whatever the redirect flag.
            if (key == ConfigurationKeys.Redirect_BffApiBaseUrl)
            {
                return keyString;
            }

            // With redirection on, every other key gets a fixed URL prefix, changing the string
            // used for cache, storage and default lookups.
            return (bool)this.isRedirectEnabled ? "https://m.redirect.bravavel.com.au/" + keyString : keyString;
        }

        /// <summary>
        /// A null payload or any failed check discards the whole payload; nothing is partly saved.
        /// </summary>
        private async Task SaveConfigurationAsync(CardConfiguration configuration)
        {
            if (configuration != null
                && await this.ValidateConfigurationAsync(configuration).ConfigureAwait(false))
            {
                await this.SaveAllConfigurationAsync(configuration).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The current masks are read before taking the semaphore because GetIntAsync acquires it
        /// itself, and a second wait on a count-one SemaphoreSlim from the same flow would never
        /// return.
        /// </summary>
        private async Task SaveAllConfigurationAsync(CardConfiguration configuration)
        {
            try
            {
                CardFlags toggledFeatures = await this.GetFeatureToggleValueAsync().ConfigureAwait(false);
                CardFlags includedFeatures = await this.GetIncludedFeaturesAsync().ConfigureAwait(false);

                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

                // Metadata goes first so the steps after it overwrite any matching keys, such as
                // the feature masks, banners and question text, with the payload's dedicated
                // fields.
                await this.SaveMetadataPairsAsync(configuration).ConfigureAwait(false);
                await this.SetCustomWebRedirectUrlManageCoverAsync(configuration).ConfigureAwait(false);
                await this.UpdateFeatureFlagsAsync(configuration, toggledFeatures, includedFeatures).ConfigureAwait(false);
                await this.SetCustomDefaultDataAsync(configuration).ConfigureAwait(false);
                await this.SetCustomOshcDigitalCardAsync(configuration).ConfigureAwait(false);
                await this.SetCustomExtrasBannerMessages(configuration).ConfigureAwait(false);
                await this.SetCustomFlextrasBannerMessages(configuration).ConfigureAwait(false);
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        private async Task SaveMetadataPairsAsync(CardConfiguration configuration)
        {
            // Keys with no validation rule are skipped; the others are written to the cache under
            // their raw name and then to secure storage.
            foreach (var item in configuration.Metadata)
            {
                if (!this.configurationValidationRule.ContainsKey(item.Key))
                {
                    continue;
                }

                this.cachedConfiguration.AddOrUpdateItem(item.Key, item.Value);

                await this.applicationSecureStorageService.Value.SaveStringAsync(item.Key, item.Value).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// As called, newFlags holds the previously stored toggle mask and oldFlags the previously
        /// stored included mask; both incoming masks are compared against them.
        /// </summary>
        private async Task UpdateFeatureFlagsAsync(CardConfiguration configuration, CardFlags newFlags, CardFlags oldFlags)
        {
            CardFlags toggledFeatures = configuration.ToggledFeatures;
            CardFlags includedFeatures = configuration.IncludedFeatures;
            int toggleValueInt = (int)toggledFeatures;
            int includedValueInt = (int)includedFeatures;
            bool isToggleValueUpdated = toggledFeatures != newFlags;
            bool isIncludedValueUpdated = includedFeatures != oldFlags;

            // Both masks are cached and stored on every save, whether or not they changed.
            this.cachedConfiguration.AddOrUpdateItem(
                ConfigurationKeys.FeatureToggleBitwiseValue.ToString(),
                toggleValueInt.ToString());

            await this.applicationSecureStorageService.Value.SaveIntAsync(
                    ConfigurationKeys.FeatureToggleBitwiseValue.ToString(),
                    toggleValueInt)
                .ConfigureAwait(false);

            this.cachedConfiguration.AddOrUpdateItem(
                ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(),
                includedValueInt.ToString());

            await this.applicationSecureStorageService.Value.SaveIntAsync(
                    ConfigurationKeys.FeatureIncludedBitwiseValue.ToString(),
                    includedValueInt)
                .ConfigureAwait(false);

            // The message goes out only on a change: a stored toggle mask of 4 with an incoming 6
            // sends it, while identical masks send nothing.
            if (isToggleValueUpdated || isIncludedValueUpdated)
            {
                // FirstSlot and SecondSlot carry the old and new included masks, ThirdSlot and
                // FourthSlot the old and new toggle masks.
                var message = new SlotCollection(this)
                {
                    ThirdSlot = newFlags,
                    FirstSlot = oldFlags,
                    FourthSlot = toggledFeatures,
                    SecondSlot = includedFeatures
                };
                this.messenger.Value.Send(message);
            }
        }

        private void UnRegisterMessenger()
        {
            this.messenger.Value.UnregisterAll(this);
        }

        /// <summary>
        /// An exception escaping an async void method cannot be caught by its caller, so every
        /// failure is logged here instead.
        /// </summary>
        private async void HandleAsync(object recipient, ValueHolder message)
        {
            try
            {
                await this.SaveConfigurationAsync(message.Value).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.loggingService.Value.LogHandledException(exception);
            }
        }

        private async Task<CardFlags> GetFeatureToggleValueAsync()
        {
            // An unparseable or missing stored value gives 0, meaning no flags set.
            return (CardFlags)await this.GetIntAsync(ConfigurationKeys.FeatureToggleBitwiseValue)
                                        .ConfigureAwait(false);
        }

        private async Task<CardFlags> GetIncludedFeaturesAsync()
        {
            return (CardFlags)await this.GetIntAsync(ConfigurationKeys.FeatureIncludedBitwiseValue)
                                        .ConfigureAwait(false);
        }

        /// <summary>
        /// Only a non-empty value is written, so an empty field keeps the earlier value.
        /// </summary>
        private async Task SetCustomDefaultDataAsync(CardConfiguration configuration)
        {
            if (this.configurationValidationRule.ContainsKey(ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString())
                && !string.IsNullOrEmpty(configuration.DigitalCardHelpQuestionAndAnswer))
            {
                this.cachedConfiguration.AddOrUpdateItem(
                    ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(),
                    configuration.DigitalCardHelpQuestionAndAnswer);

                await this.applicationSecureStorageService.Value.SaveStringAsync(
                        ConfigurationKeys.DigitalCardQuestionsAndAnswers.ToString(),
                        configuration.DigitalCardHelpQuestionAndAnswer)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null or empty banner leaves the cached and stored value as before.
        /// </summary>
        private async Task SetCustomExtrasBannerMessages(CardConfiguration configuration)
        {
            if (this.configurationValidationRule.ContainsKey(ConfigurationKeys.ExtrasBannerMessages.ToString())
                && !string.IsNullOrEmpty(configuration.ExtrasBanner))
            {
                this.cachedConfiguration.AddOrUpdateItem(
               ConfigurationKeys.ExtrasBannerMessages.ToString(),
               configuration.ExtrasBanner);

                await this.applicationSecureStorageService.Value.SaveStringAsync(
                        ConfigurationKeys.ExtrasBannerMessages.ToString(),
                        configuration.ExtrasBanner)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null or empty banner leaves the cached and stored value as before.
        /// </summary>
        private async Task SetCustomFlextrasBannerMessages(CardConfiguration configuration)
        {
            if (this.configurationValidationRule.ContainsKey(ConfigurationKeys.FlextrasBannerMessages.ToString())
                && !string.IsNullOrEmpty(configuration.FlextrasBanner))
            {
                this.cachedConfiguration.AddOrUpdateItem(
                    ConfigurationKeys.FlextrasBannerMessages.ToString(),
                    configuration.FlextrasBanner);

                await this.applicationSecureStorageService.Value.SaveStringAsync(
                        ConfigurationKeys.FlextrasBannerMessages.ToString(),
                        configuration.FlextrasBanner)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The list is stored as JSON text; a null or empty list changes nothing.
        /// </summary>
        private async Task SetCustomOshcDigitalCardAsync(CardConfiguration configuration)
        {
            if (this.configurationValidationRule.ContainsKey(ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString())
                && configuration.OshcDigitalCardQuestionsAndAnswers != null
                && configuration.OshcDigitalCardQuestionsAndAnswers.Any())
            {
                string jsonContent = JsonConvert.SerializeObject(configuration.OshcDigitalCardQuestionsAndAnswers);

                this.cachedConfiguration.AddOrUpdateItem(
                    ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString(),
                    jsonContent);

                await this.applicationSecureStorageService.Value.SaveStringAsync(
                        ConfigurationKeys.OshcCardQuestionsAndAnswers.ToString(),
                        jsonContent)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The data is stored as JSON text, the same form GetWebRedirectUrlManageCoverAsync
        /// deserializes.
        /// </summary>
        private async Task SetCustomWebRedirectUrlManageCoverAsync(CardConfiguration configuration)
        {
            if (this.configurationValidationRule.ContainsKey(ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString()))
            {
                // Null data writes null to secure storage only; any cached entry stays as it was.
                if (configuration.MyBravavelWebRedirectUrlsData == null)
                {
                    await this.applicationSecureStorageService.Value.SaveStringAsync(ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString(), null).ConfigureAwait(false);
                }
                else
                {
                    try
                    {
                        string jsonContent = JsonConvert.SerializeObject(configuration.MyBravavelWebRedirectUrlsData);

                        this.cachedConfiguration.AddOrUpdateItem(
                          ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString(),
                          jsonContent);

                        await this.applicationSecureStorageService.Value.SaveStringAsync(ConfigurationKeys.MyBravavelWebRedirectUrlsDataKey.ToString(), jsonContent).ConfigureAwait(false);
                    }
                    catch (JsonException)
                    {
                        // If we can't parse the collection - leave the original
                    }
                }
            }
        }
    }
}
