/*
 * Retrieves a person's inbox statement documents through a keyed cache, and opens or removes
 * single documents through a file cache. When the keyed cache asks for fresh data, its loader
 * calls the document API. The list methods pass an InboxQuery into that cache. When a load is
 * expected, the query carries a completion source, which the loader settles and the caller then
 * awaits. Document reads and deletes build a FileKey from the document and the current membership.
 * Every dependency is wrapped in Lazy and resolved on first use.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

namespace App.Claims;

internal sealed class InboxDocumentService : IInboxClient
{
    /// <summary>
    /// Each dependency is created only when its Value is first read, so building this service does
    /// not construct any of them.
    /// </summary>
    private readonly Lazy<ICacheService2> cacheProvider;
    private readonly Lazy<IFileCache<FileKey>> fileCacheProvider;
    private readonly Lazy<IMembershipSession> membershipProvider;
    private readonly Lazy<IDocumentApi> documentApi;

    public InboxDocumentService(
        Lazy<ICacheService2> cacheProvider,
        Lazy<IFileCache<FileKey>> fileCacheProvider,
        Lazy<IMembershipSession> membershipProvider,
        Lazy<IDocumentApi> documentApi)
    {
        this.cacheProvider = cacheProvider;
        this.fileCacheProvider = fileCacheProvider;
        this.documentApi = documentApi;
        this.membershipProvider = membershipProvider;
    }

    public Task<IList<StatementDocument>> GetInboxItemsAsync(long personId)
    {
        return this.GetInboxItemsAsync(personId, false, CancellationToken.None);
    }

    public Task<IList<StatementDocument>> GetInboxItemsAsync(long personId, bool forceRefresh)
    {
        return this.GetInboxItemsAsync(personId, forceRefresh, CancellationToken.None);
    }

    public Task<IList<StatementDocument>> GetInboxItemsAsync(long personId, CancellationToken cancellationToken)
    {
        return this.GetInboxItemsAsync(personId, false, cancellationToken);
    }

    /// <summary>
    /// All other GetInboxItemsAsync overloads end here, passing false for forceRefresh and
    /// CancellationToken.None where those arguments are left out.
    /// </summary>
    public async Task<IList<StatementDocument>> GetInboxItemsAsync(long personId, bool forceRefresh, CancellationToken cancellationToken)
    {
        // One cache entry per person; for example, personId 42 gives the key "INBOX_ITEM_42".
        var inboxKey = $"INBOX_ITEM_{personId}";
        if (forceRefresh)
        {
            // The entry is expired and the file cache cleared at the same time, before the query
            // is built, so the GetAsync call below meets the expired entry.
            await Task.WhenAll(this.cacheProvider.Value.SetExpiredAsync(inboxKey), this.fileCacheProvider.Value.ClearAsync(true));
        }

        var loggedInUserMembershipId = this.membershipProvider.Value.MembershipId;
        var hasValue = await this.cacheProvider.Value.HasCachedValueAsync(inboxKey);
        // A completion source is made only when a load is expected: on a forced refresh or when no
        // value is cached. For example, with forceRefresh false and hasValue true, none is made
        // and the documents come straight from GetAsync. A null membership id becomes 0.
        var inboxQuery = new InboxQuery(personId, loggedInUserMembershipId ?? 0, forceRefresh || !hasValue);
        // Set only inside the loader, so after GetAsync this shows whether a load actually ran.
        var loaded = false;
        var documents = await this.cacheProvider.Value.GetAsync<InboxQuery, StatementDocument[]>(inboxKey, inboxQuery, (query, token) =>
        {
            loaded = true;
            return this.LoadDocumentsAsync(query, token);
        }, cancellationToken);
        // The cache service may return a saved value without calling the loader (offline, or a
        // load for the key is already pending). In that case no one completes this source, so it
        // is awaited only when the loader ran, and then the awaited result supersedes whatever
        // GetAsync returned.
        if (inboxQuery.Completion != null && loaded)
        {
            documents = await inboxQuery.Completion.Task;
        }

        return documents;
    }

    public async Task ClearCacheAsync()
    {
        await this.fileCacheProvider.Value.ClearAsync(false);
    }

    public Task<Stream> GetDocumentAsync(StatementDocument requestedDocument)
    {
        return this.GetDocumentAsync(requestedDocument, CancellationToken.None);
    }

    public async Task<Stream> GetDocumentAsync(StatementDocument requestedDocument, CancellationToken cancellationToken)
    {
        // A null document id, membership id or logged-in person id becomes 0; for example, a
        // document whose Id is null maps to DocumentId 0.
        var request = new FileKey(requestedDocument.Id ?? 0, this.membershipProvider.Value.MembershipId ?? 0, this.membershipProvider.Value.Membership?.LoggedInPersonId ?? 0);
        var task = await this.fileCacheProvider.Value.RequestFileAsync(request);
        return task;
    }

    public Task DeleteDocumentAsync(StatementDocument requestedDocument)
    {
        return this.DeleteDocumentAsync(requestedDocument, CancellationToken.None);
    }

    public async Task DeleteDocumentAsync(StatementDocument requestedDocument, CancellationToken cancellationToken)
    {
        // The key is built exactly as in GetDocumentAsync, so a delete targets the same file cache
        // entry that a read would use.
        var request = new FileKey(requestedDocument.Id ?? 0, this.membershipProvider.Value.MembershipId ?? 0, this.membershipProvider.Value.Membership?.LoggedInPersonId ?? 0);
        await this.fileCacheProvider.Value.RemoveFileAsync(request, false);
    }

    /// <summary>
    /// Loader passed to the inbox cache. It reports its outcome both by its return value or
    /// exception and through the query's completion source, when one exists.
    /// </summary>
    private async Task<StatementDocument[]> LoadDocumentsAsync(InboxQuery query, CancellationToken token)
    {
        try
        {
            // A null reply from the API becomes an empty array, so neither the cache nor the
            // completion source ever receives null.
            var documents = await this.documentApi.Value.GetDocumentsAsync(query.MembershipId, query.PersonId, token) ?? new StatementDocument[0];

            if (query.Completion != null)
            {
                // ToArray copies the array, so the awaiting caller and the cache hold separate
                // arrays. TrySetResult leaves an already completed source as it is instead of
                // throwing.
                query.Completion.TrySetResult(documents.ToArray());
            }

            return documents;
        }
        catch (Exception exception)
        {
            if (query.Completion != null)
            {
                query.Completion.TrySetException(exception);
            }

            // The exception is rethrown after the source is faulted, so GetAsync's own caller sees
            // the failure too.
            throw;
        }
    }

    /// <summary>
    /// Key for the file cache, with value equality over all three ids, so two keys with equal ids
    /// find the same cached file.
    /// </summary>
    public sealed class FileKey : IEquatable<FileKey?>
    {
        public FileKey()
        {
        }

        public FileKey(long documentId, long membershipId, long loggedInPersonId)
        {
            this.DocumentId = documentId;
            this.MembershipId = membershipId;
            this.LoggedInPersonId = loggedInPersonId;
        }

        public long DocumentId { get; set; }

        public long MembershipId { get; set; }

        public long LoggedInPersonId { get; set; }

        public bool Equals(FileKey? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.DocumentId == other.DocumentId && this.MembershipId == other.MembershipId && this.LoggedInPersonId == other.LoggedInPersonId;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // A subclass instance is never equal to a FileKey, even when its ids match.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((FileKey)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.DocumentId, this.MembershipId, this.LoggedInPersonId);
        }
    }

    /// <summary>
    /// A struct, so it is copied when passed to the cache and the loader. All copies still share
    /// one completion source reference, so a result set in the loader reaches the await in
    /// GetInboxItemsAsync.
    /// </summary>
    private readonly struct InboxQuery
    {
        private readonly long personId;
        private readonly long membershipId;
        private readonly TaskCompletionSource<StatementDocument[]>? completion;

        public InboxQuery(long personId, long membershipId, bool makeTaskCompletionSource)
        {
            this.personId = personId;
            this.membershipId = membershipId;
            this.completion = makeTaskCompletionSource ? new TaskCompletionSource<StatementDocument[]>() : null;
        }

        public long PersonId => this.personId;

        public long MembershipId => this.membershipId;

        public TaskCompletionSource<StatementDocument[]>? Completion => this.completion;
    }
}
