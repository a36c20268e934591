using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// A cached implementation of <see cref="IInboxService"/>.
    /// </summary>
    internal sealed class InboxDocumentService : IInboxService
    {
        /// <summary>
        /// Dependencies are Lazy, so each one is resolved on first use rather than at construction.
        /// </summary>
        private readonly Lazy<IDocumentApi> documentApi;
        private readonly Lazy<IFileStore<FileKey>> binaryCache;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<ICacheService> ephemeralCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="InboxDocumentService"/> class.
        /// </summary>
        /// <param name="ephemeralCache">The <see cref="ICacheService"/>.</param>
        /// <param name="binaryCache">The <see cref="IFileStore{T}"/>.</param>
        /// <param name="membershipService">The <see cref="MembershipService"/>.</param>
        /// <param name="documentApi">The document API.</param>
        public InboxDocumentService(
            Lazy<ICacheService> ephemeralCache,
            Lazy<IFileStore<FileKey>> binaryCache,
            Lazy<MembershipService> membershipService,
            Lazy<IDocumentApi> documentApi)
        {
            this.ephemeralCache = ephemeralCache;
            this.binaryCache = binaryCache;
            this.documentApi = documentApi;
            this.membershipService = membershipService;
        }

        /// <inheritdoc/>
        public Task<IList<StatementDocument>> GetInboxItemsAsync(long inboxId)
        {
            return this.GetInboxItemsAsync(inboxId, false, CancellationToken.None);
        }

        /// <inheritdoc/>
        public Task<IList<StatementDocument>> GetInboxItemsAsync(long inboxId, bool bypassCache)
        {
            return this.GetInboxItemsAsync(inboxId, bypassCache, CancellationToken.None);
        }

        /// <inheritdoc/>
        public Task<IList<StatementDocument>> GetInboxItemsAsync(long inboxId, CancellationToken token)
        {
            return this.GetInboxItemsAsync(inboxId, false, token);
        }

        /// <inheritdoc/>
        public async Task<IList<StatementDocument>> GetInboxItemsAsync(long inboxId, bool bypassCache, CancellationToken token)
        {
            // Each inbox has its own key. For example, inbox 42 gives "{DocumentInbox}_42".
            var key = $"{CacheKeys.DocumentInbox}_{inboxId}";

            if (bypassCache)
            {
                // The inbox entry is expired and the stored files are cleared in parallel. Both
                // must finish before the cached-value check below, so that the check sees the
                // entry as expired.
                await Task.WhenAll(
                    this.ephemeralCache.Value.SetExpiredAsync(key),
                    this.binaryCache.Value.ClearAsync(true));
            }

            // A missing membership ID is sent as 0.
            long membershipId = this.membershipService.Value.MembershipId ?? 0L;
            bool hasCachedValue = await this.ephemeralCache.Value.HasCachedValueAsync(key);

            // Fresh data is needed when the caller forces it or nothing is cached yet.
            var data = new InboxFetchRequest(inboxId, membershipId, bypassCache || !hasCachedValue);

            var fetched = false;
            var documents = await this.ephemeralCache.Value.GetAsync(
                key,
                data,
                (request, cancellationToken) =>
                {
                    fetched = true;
                    return this.GetInboxItemsFromServiceAsync(request, cancellationToken);
                },
                token);

            // When a fresh fetch was asked for and the fetch delegate ran, the answer is taken
            // from the completion that the delegate settles, not from the cache's return value.
            // Callers waiting on the same request therefore get the same result or the same
            // exception. When the delegate did not run, nothing settles it, so the cache's value
            // is returned.
            if (data.Completion != null && fetched)
            {
                return await data.Completion.Task;
            }
            else
            {
                return documents;
            }
        }

        /// <inheritdoc/>
        public async Task ClearCacheAsync()
        {
            // Only stored files are cleared here. The inbox list entry in the ephemeral cache is
            // left as it is.
            await this.binaryCache.Value.ClearAsync(false);

            return;
        }

        /// <inheritdoc/>
        public Task<Stream> GetDocumentAsync(StatementDocument document)
        {
            return this.GetDocumentAsync(document, CancellationToken.None);
        }

        /// <inheritdoc/>
        public async Task<Stream> GetDocumentAsync(StatementDocument document, CancellationToken token)
        {
            long membershipId = this.membershipService.Value.MembershipId ?? 0L;
            var loggedInPersonId = this.membershipService.Value.Membership?.LoggedInPersonId ?? 0L;

            // A null document ID becomes 0. For example, document 7 for membership 100 and person
            // 5 gives FileKey(7, 100, 5). Delete builds the same key, so both address the same
            // stored file.
            var documentIdentification = new FileKey(document.Id ?? 0L, membershipId, loggedInPersonId);

            return await this.binaryCache.Value.RequestFileAsync(documentIdentification);
        }

        /// <summary>
        /// Deletes a document from the cache, if it exists.
        /// </summary>
        /// <param name="document">The <see cref="StatementDocument"/> to delete.</param>
        public Task DeleteDocumentAsync(StatementDocument document)
        {
            return this.DeleteDocumentAsync(document, CancellationToken.None);
        }

        /// <summary>
        /// Deletes a document from the cache, if it exists.
        /// </summary>
        /// <param name="document">The <see cref="StatementDocument"/> to delete.</param>
        /// <param name="token">The cancellation token.</param>
        public async Task DeleteDocumentAsync(StatementDocument document, CancellationToken token)
        {
            long membershipId = this.membershipService.Value.MembershipId ?? 0L;
            var loggedInPersonId = this.membershipService.Value.Membership?.LoggedInPersonId ?? 0L;

            // This must match the key built in GetDocumentAsync, or the delete will miss the
            // stored file.
            var documentIdentification = new FileKey(document.Id ?? 0L, membershipId, loggedInPersonId);

            await this.binaryCache.Value.RemoveFileAsync(documentIdentification, false);
        }

        /// <summary>
        /// Fetches MyDocument's Inbox items from the service.
        /// </summary>
        /// <param name="data">The <see cref="InboxFetchRequest"/>.</param>
        /// <param name="token">The <see cref="CancellationToken"/>.</param>
        /// <exception cref="Exception">Anything that can go wrong...</exception>
        /// <returns>Async task.</returns>
        private async Task<StatementDocument[]> GetInboxItemsFromServiceAsync(InboxFetchRequest data, CancellationToken token)
        {
            try
            {
                StatementDocument[] result = await this.documentApi.Value.GetDocumentsAsync(data.MembershipId, data.InboxId, token);

                // A null response becomes an empty array, so callers and the cache never receive
                // null.
                if (result == null)
                {
                    result = new StatementDocument[0];
                }

                if (data.Completion != null)
                {
                    // ToArray copies the array, so the completion's awaiter and the cache hold
                    // separate arrays.
                    data.Completion.TrySetResult(result.ToArray());
                }

                return result;
            }
            catch (Exception ex)
            {
                // Waiting callers get the failure instead of waiting forever. TrySetException does
                // nothing if the completion is already settled. The rethrow lets the cache see the
                // failure too.
                data.Completion?.TrySetException(ex);

                throw;
            }
        }

        /// <summary>
        /// Identifies a stored document file.
        /// </summary>
        public sealed class FileKey : IEquatable<FileKey>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="FileKey"/> class.
            /// </summary>
            public FileKey()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="FileKey"/> class.
            /// </summary>
            /// <param name="inboxId">The document identification.</param>
            /// <param name="membershipId">The Member identification.</param>
            /// <param name="personId">The logged in person identification.</param>
            public FileKey(long inboxId, long membershipId, long personId)
            {
                this.InboxId = inboxId;
                this.MembershipId = membershipId;
                this.PersonId = personId;
            }

            /// <summary>
            /// Gets or sets the document identification.
            /// </summary>
            public long InboxId { get; set; }

            /// <summary>
            /// Gets or sets the Member identification.
            /// </summary>
            public long MembershipId { get; set; }

            /// <summary>
            /// Gets or sets the logged in person identification.
            /// </summary>
            public long PersonId { get; set; }

            /// <inheritdoc/>
            public bool Equals(FileKey other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // Keys are equal when all three IDs match. GetHashCode combines the same three
                // fields, so the two must change together.
                return this.InboxId == other.InboxId
                    && this.MembershipId == other.MembershipId
                    && this.PersonId == other.PersonId;
            }

            /// <inheritdoc/>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                // Only an exact FileKey compares equal. A plain reference or object of another
                // type is never equal.
                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                return this.Equals((FileKey)obj);
            }

            /// <inheritdoc/>
            public override int GetHashCode()
            {
                // Equal keys must hash equally for the file store to find them.
                return HashCode.Combine(this.InboxId, this.MembershipId, this.PersonId);
            }
        }

        /// <summary>
        /// Holds parameters to make in-flight deduplication simpler.
        /// </summary>
        private readonly struct InboxFetchRequest
        {
            private readonly long inboxId;
            private readonly long membershipId;
            private readonly TaskCompletionSource<StatementDocument[]> completionSource;

            /// <summary>Initializes a new instance of the <see cref="InboxFetchRequest"/> struct.</summary>
            /// <param name="inboxId">The inbox identification.</param>
            /// <param name="membershipId">The Member identification.</param>
            /// <param name="needsFreshData">Whether the data needs to be refreshed.</param>
            public InboxFetchRequest(
                long inboxId,
                long membershipId,
                bool needsFreshData)
            {
                this.inboxId = inboxId;
                this.membershipId = membershipId;
                // A completion exists only when fresh data is needed. Null marks the cached path.
                // The struct is copied into the cache call, but the completion is a reference, so
                // this method and the fetch delegate share it.
                this.completionSource = needsFreshData ? new TaskCompletionSource<StatementDocument[]>() : null;
            }

            /// <summary>
            /// Gets the inbox identification.
            /// </summary>
            public long InboxId => this.inboxId;

            /// <summary>
            /// Gets the Member identification.
            /// </summary>
            public long MembershipId => this.membershipId;

            /// <summary>
            /// Gets the TaskCompletionSource to use when multiple requests need the same data
            /// to avoid flooding the server.
            /// </summary>
            public TaskCompletionSource<StatementDocument[]> Completion => this.completionSource;
        }
    }
}
