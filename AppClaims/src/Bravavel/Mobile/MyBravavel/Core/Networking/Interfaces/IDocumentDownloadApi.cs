/*
 * POSTs a download request and hands back the response body as a stream, which the caller must
 * dispose.
 */
using App.Claims;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  internal interface IDocumentDownloadApi
  {
    [Post("/Home/ApplicationAndFileName")]
    Task<Stream> InitiateFileDownloadAsync(
      [Body] DocumentDownloadRequest request,
      CancellationToken token);
  }
}
