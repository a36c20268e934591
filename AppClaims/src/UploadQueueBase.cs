/*
 * Builds upload requests and queues them as SyncRecord items in a persistent retryable queue, and
 * gives subclasses access to that store. The public QueueForUploadAsync overload reads the API
 * base URI from remote configuration and builds an endpoint from resource strings, the item key
 * and the user id. It then collects headers from the user's session and a stored token, and passes
 * everything to the subclass overload, which creates the record. Each dependency is Lazy, so a
 * service is resolved only when a method first reads its Value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    using Newtonsoft.Json;

    internal abstract class UploadQueueBase
    {
        private const string Tag = nameof(UploadQueueBase);

        private readonly Lazy<ISecureKeyStore> _secureKeyStore;
        private readonly Lazy<ILogoutService> _logoutService;
        private readonly Lazy<IRemoteConfiguration> _configurationService;
        private readonly Lazy<IRetryableQueue<SyncRecord>> _queueRepository;

        protected UploadQueueBase(Lazy<ISecureKeyStore> secureKeyStore, Lazy<ILogoutService> logoutService, Lazy<IRemoteConfiguration> configurationService, Lazy<IRetryableQueue<SyncRecord>> queueRepository)
        {
            _secureKeyStore = secureKeyStore;
            _logoutService = logoutService;
            _configurationService = configurationService;
            _queueRepository = queueRepository;
        }

        public abstract bool IsRunning { get; }

        public abstract void Start();

        public abstract void Stop(bool shutdown = false);

        public abstract Task QueueForUploadAsync(SyncRecord item);

        public abstract Task RemoveAsync(SyncRecord item);

        public async Task<SyncRecord> QueueForUploadAsync(long? userId, int? sessionKind, string itemKey, List<AttachmentItem> items)
        {
            var uri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.BffApiBaseUrl);
            // A null userId is written into the path as 0, so a missing user still produces a
            // well-formed URL.
            var url = new Uri(uri, $"{ResourceStrings.GetString(35354)}{itemKey}{ResourceStrings.GetString(35361)}{userId.GetValueOrDefault()}{ResourceStrings.GetString(35311)}");

            // Headers are gathered here, so the abstract overload receives complete request
            // metadata and never touches the session or the token store itself.
            var headers = await HeaderRequiredFields(userId, sessionKind);

            return await QueueForUploadAsync(headers, userId, sessionKind, url, items);
        }

        protected abstract Task<SyncRecord> QueueForUploadAsync(Dictionary<string, string> headers, long? userId, int? sessionKind, Uri url, List<AttachmentItem> items);

        public async Task<bool> HasItemsInQueueAsync()
        {
            // Any positive count gives true, and an empty store gives false.
            var count = await _queueRepository.Value.CountAsync();

            return count > 0;
        }

        protected Task RemoveFromStoreAsync(SyncRecord item)
        {
            return _queueRepository.Value.RemoveItemAsync(item);
        }

        protected Task PushToStoreAsync(SyncRecord item)
        {
            return _queueRepository.Value.PushAsync(item);
        }

        protected Task<SyncRecord> PopFromStoreAsync()
        {
            return _queueRepository.Value.PopAsync();
        }

        private async Task<Dictionary<string, string>> HeaderRequiredFields(
            long? userId,
            int? sessionKind)
        {
            // Null ids default to 0. If no session comes back, the first header's value becomes
            // null rather than throwing.
            var session = await _logoutService.Value.GetSessionAsync(userId.GetValueOrDefault(), sessionKind.GetValueOrDefault(), false);

            var apiToken = await GetAccessTokenAsync();

            // Each call generates a new Guid for the second header. If the token is missing, the
            // Authorization value is only the prefix.
            var headers = new Dictionary<string, string>
            {
                { ResourceStrings.GetString(34914), session?.Identifier?.ToString() },
                { ResourceStrings.GetString(34995), Guid.NewGuid().ToString() },
                { "Authorization", string.Concat(ResourceStrings.GetString(35013), apiToken?.AccessToken) }
            };

            return headers;
        }

        private async Task<BffApiTokenDetails> GetAccessTokenAsync()
        {
            // The key store is cast to IDataStore to read the string. ConfigureAwait(false) lets
            // the rest of the method run off the caller's context.
            var apiTokenString = await ((IDataStore)_secureKeyStore.Value).GetStringAsync(ResourceStrings.GetString(35216)).ConfigureAwait(false);

            if (apiTokenString == null)
            {
                return null;
            }

            // Malformed JSON returns null, just like a missing entry, so callers cannot tell the
            // two cases apart.
            try
            {
                var data = JsonConvert.DeserializeObject<BffApiTokenDetails>(apiTokenString);

                return data;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
