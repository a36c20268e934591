/*
 * Refit client that lists a member's documents, reads document types and requests a download token
 * returned as plain text.
 */
using App.Claims;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  internal interface IDocumentApi : IBffApiClientInterface
  {
    /// <summary>
    /// Gives the same route as the overload below called with documentTypeId 0.
    /// </summary>
    [Get("/api/document/{memberNumber}/person/{personId}/documents/0")]
    Task<StatementDocument[]> GetDocumentsAsync(
      long memberNumber,
      long personId,
      CancellationToken token);

    [Get("/api/document/{memberNumber}/person/{personId}/documents/{documentTypeId}")]
    Task<StatementDocument[]> GetDocumentsAsync(
      long memberNumber,
      long personId,
      int documentTypeId,
      CancellationToken token);

    [Get("/api/document/documentTypes")]
    Task<ReferenceCode[]> GetDocumentTypesAsync(CancellationToken token);

    /// <summary>
    /// Refit returns a string reply as the raw body text, not JSON-decoded.
    /// </summary>
    [Post("/api/document/generateDocumentDownloadToken")]
    Task<string> GenerateDocumentDownloadTokenAsync(
      [Body] DocumentLookup request,
      CancellationToken token);
  }
}
