/*
 * Inbox contract per membership number: list statement documents with optional forceRefresh and
 * cancellation, open a document as a Stream, delete a document, and clear the cache.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IInboxService
    {
        Task<IList<StatementDocument>> GetInboxItemsAsync(long membershipNumber);

        Task<IList<StatementDocument>> GetInboxItemsAsync(long membershipNumber, bool forceRefresh);

        Task<IList<StatementDocument>> GetInboxItemsAsync(long membershipNumber, CancellationToken cancellationToken);

        /// <summary>
        /// This overload carries both options; the three shorter ones drop forceRefresh, the token,
        /// or both.
        /// </summary>
        Task<IList<StatementDocument>> GetInboxItemsAsync(long membershipNumber, bool forceRefresh, CancellationToken cancellationToken);

        Task<Stream> GetDocumentAsync(StatementDocument document);

        Task<Stream> GetDocumentAsync(StatementDocument document, CancellationToken cancellationToken);

        Task DeleteDocumentAsync(StatementDocument document);

        Task DeleteDocumentAsync(StatementDocument document, CancellationToken cancellationToken);

        Task ClearCacheAsync();
    }
}
