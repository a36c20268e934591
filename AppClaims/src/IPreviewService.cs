/*
 * Shows a preview of a file path or a stream, each with an optional CancellationToken and
 * PreviewOptions.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IPreviewService
    {
        Task ShowPreviewAsync(
            string path,
            PreviewOptions options = PreviewOptions.None);

        Task
             ShowPreviewAsync(
            string path,
            CancellationToken cancellationToken,
            PreviewOptions options = PreviewOptions.None);

        Task
             ShowPreviewAsync(
            Stream stream,
            PreviewOptions options = PreviewOptions.None);

        Task
             ShowPreviewAsync(
            Stream stream,
            CancellationToken cancellationToken,
            PreviewOptions options = PreviewOptions.None);
    }

    /// <summary>
    /// Flags enum whose options combine by bitwise OR; for example, Option1 | Option4 gives 5.
    /// </summary>
    [Flags]
    public enum PreviewOptions
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        Option1 = 1,
        Option2 = 2,
        Option4 = 4,
    }
}
