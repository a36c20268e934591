/*
 * Downloads a URI to a named file and reads its content type.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IDocumentDownloader
    {
        Task DownloadAsync(Uri uri, string fileName);

        Task<string> GetContentTypeAsync(Uri uri);
    }
}
