/*
 * Builds claim upload requests and places them on a retry queue of ClaimItem2 entries. The public
 * QueueForUploadAsync reads the base API URI from configuration and adds a path built from the
 * user and session ids. It then gathers headers: a sequence id from the session, a fresh
 * correlation id and a bearer token read from stored JSON. It passes all of this to a derived
 * class's protected overload. Derived classes supply starting, stopping and queueing, and use the
 * protected push, pop and remove helpers, which forward to the shared lazy queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model.Domain;
using Bravavel.Mobile.MyBravavel.Core.Core;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// abstraction of queue service for files queue.
    /// </summary>
    internal abstract class UploadQueue : IUploadQueue
    {
        private const string JsonContSubtype = "json";
        private readonly Lazy<IStorageService> storageService;
        private readonly Lazy<ISessionService> sessionService;
        private readonly Lazy<IConfigurationService> configService;
        /// <summary>
        /// Shared retry queue behind the count check and every protected queue helper; it is
        /// created on the first Value access.
        /// </summary>
        private readonly Lazy<IRetryQueue<ClaimItem2>> queueService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadQueue" /> class.
        /// </summary>
        /// <param name="storageServiceLazy">Storage service.</param>
        /// <param name="sessionServiceLazy">Session service.</param>
        /// <param name="configServiceLazy">Configuration service.</param>
        /// <param name="queueServiceLazy">Lazy initialized queue service.</param>
        protected UploadQueue(
            Lazy<IStorageService> storageServiceLazy,
            Lazy<ISessionService> sessionServiceLazy,
            Lazy<IConfigurationService> configServiceLazy,
            Lazy<IRetryQueue<ClaimItem2>> queueServiceLazy)
        {
            // Only the Lazy wrappers are stored, so no service is resolved until a method first
            // reads its Value.
            this.storageService = storageServiceLazy;
            this.sessionService = sessionServiceLazy;
            this.configService = configServiceLazy;
            this.queueService = queueServiceLazy;
        }

        /// <summary>
        /// Gets a value indicating whether the service is running or not.
        /// </summary>
        public abstract bool IsRunning { get; }

        /// <inheritdoc/>
        public abstract void Start();

        /// <inheritdoc/>
        public abstract void Stop(bool cancelUploads = false);

        /// <inheritdoc/>
        public async Task<ClaimItem2> QueueForUploadAsync(
            long? sessionId,
            int? userId,
            string requestContent,
            List<UploadItem> attachments)
        {
            var uri = await this.configService.Value.GetUriAsync(ConfigurationKeys.BffApiBaseUrl);
            // Null ids interpolate as empty text, so userId 42 with sessionId null gives
            // "api/42//ClaimTransaction".
            var serviceUriString = $"api/{userId}/{sessionId}/ClaimTransaction";
            // With new Uri(base, relative), the base's last path segment is replaced unless the
            // base path ends with '/'.
            var requestUri = new Uri(uri, serviceUriString);

            // Headers are built here, so the derived overload receives them complete along with
            // the composed URI.
            var headers = await this.GetHeadersAsync(sessionId, userId);
            return await this.QueueForUploadAsync(headers, sessionId, userId, requestUri, attachments);
        }

        /// <inheritdoc/>
        public abstract Task QueueForUploadAsync(ClaimItem2 attachment);

        /// <inheritdoc/>
        public abstract Task RemoveAsync(ClaimItem2 attachment);

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "MSV0001", Justification = "Await should continue on current thread.")]
        public async Task<bool> HasItemsInQueueAsync()
        {
            // True when the shared queue reports at least one pending item.
            return await this.queueService.Value.CountAsync() > 0;
        }

        /// <summary>
        /// QueueForUploadAsync.
        /// </summary>
        /// <param name="headers">headers.</param>
        /// <param name="sessionId">Session Id.</param>
        /// <param name="userId">User Id.</param>
        /// <param name="requestUri">Request Uri.</param>
        /// <param name="attachments">Send attachment to queue.</param>
        /// <returns>Entity with uploading item.</returns>
        protected abstract Task<ClaimItem2> QueueForUploadAsync(
            Dictionary<string, string> headers,
            long? sessionId,
            int? userId,
            Uri requestUri,
            List<UploadItem> attachments);

        /// <summary>
        /// Runs RemoveItemAsync item in queue service.
        /// </summary>
        /// <param name="content">Content.</param>
        /// <returns>Returns object.</returns>
        protected Task RemoveItemAsync(ClaimItem2 content)
        {
            return this.queueService.Value.RemoveItemAsync(content);
        }

        /// <summary>
        /// Adds item into queue.
        /// </summary>
        /// <param name="content">Content.</param>
        /// <returns>A task.</returns>
        protected Task PushItemAsync(ClaimItem2 content)
        {
            return this.queueService.Value.PushAsync(content);
        }

        /// <summary>
        /// Used to pop queue item.
        /// </summary>
        /// <returns>Popped queue item.</returns>
        protected Task<ClaimItem2> PopItemAsync()
        {
            return this.queueService.Value.PopAsync();
        }

        private async Task<Dictionary<string, string>> GetHeadersAsync(long? sessionId, int? userId)
        {
            // The token details are null when nothing is stored under the key or the stored text
            // fails to deserialize.
            var authDetails = await this.GetBffApiTokenDetailsAsync();
            // GetValueOrDefault turns null ids into 0 for the session lookup, whereas the URI path
            // keeps them empty.
            var session = await this.sessionService.Value.GetSessionAsync(
                sessionId.GetValueOrDefault(),
                userId.GetValueOrDefault());

            // A null session or Identifier leaves SequenceId null, and a missing token leaves only
            // the bearer prefix. Each call gets a new correlation id.
            return new Dictionary<string, string>
            {
                { RequestHeaders.SequenceId, session?.Identifier?.ToString() },
                { RequestHeaders.CorrelationId, Guid.NewGuid().ToString() },
                { HttpRequestHeader.Authorization.ToString(), $"{SecurityConstants.BearerHeaderPrefix}{authDetails?.AccessToken}" }
            };
        }

        private async Task<BffApiTokenDetails> GetBffApiTokenDetailsAsync()
        {
            // ConfigureAwait(false) lets the rest of this method continue on a thread-pool thread
            // rather than the caller's context.
            var apiSwitchResponse = await this.storageService.Value.GetStringAsync("BffApiData")
                .ConfigureAwait(false);

            // Missing stored data returns null at once, without attempting to parse.
            if (apiSwitchResponse == null)
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<BffApiTokenDetails>(apiSwitchResponse);
            }
            catch (Exception)
            {
                // Any deserialization failure is swallowed, so callers see the same null result as
                // when no data is stored.
                return null;
            }
        }
    }
}
