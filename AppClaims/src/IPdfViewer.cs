/*
 * Shows PDFs from a file path, a download URI or a stream, and CanViewPdf reports support as a
 * bool.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IPdfViewer
    {
        bool CanViewPdf
        {
            get;
        }

        void ShowPdf(string filePath);

        void ShowPdf(string filePath, string title);

        Task DownloadAndViewPdfAsync(
            Uri uri,
            string fileName);

        Task DownloadAndViewPdfAsync(Uri uri, string fileName, string title);

        /// <summary>
        /// The widest download overload; the shorter ones drop cacheKey and then title.
        /// </summary>
        Task
             DownloadAndViewPdfAsync(
            Uri uri,
            string fileName,
            string title,
            string cacheKey);

        Task ViewPdfFromStreamAsync(Stream stream, string fileName);

        /// <summary>
        /// Synchronous, unlike ViewPdfFromStreamAsync, though both take a stream and a file name.
        /// </summary>
        void OpenPdfInPreview(Stream stream, string fileName);
    }
}
