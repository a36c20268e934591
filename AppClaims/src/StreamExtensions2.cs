/*
 * Moves a stream's position to its start or end only when the stream supports seeking, so a stream
 * that cannot seek is left where it is instead of Seek throwing NotSupportedException.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace App.Claims
{
    /// <summary>
    /// Defines the <see cref="StreamExtensions2" />.
    /// </summary>
    internal static class StreamExtensions2
    {
        /// <summary>
        /// The RewindIfSeekable.
        /// </summary>
        /// <param name="stream">The stream<see cref="Stream"/>.</param>
        [SuppressMessage("Minor Code Smell", "S2113:Types should not be constructed using 'new' only to call 'Dispose()'", Justification = "No need for Dispose on memory stream")]
        public static void RewindIfSeekable(this Stream stream)
        {
            // A null stream throws at this point, since CanSeek is read without a null check.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// The SeekToEndIfSeekable.
        /// </summary>
        /// <param name="stream">The stream<see cref="Stream"/>.</param>
        [SuppressMessage("Minor Code Smell", "S2113:Types should not be constructed using 'new' only to call 'Dispose()'", Justification = "No need for Dispose on memory stream")]
        public static void SeekToEndIfSeekable(this Stream stream)
        {
            if (stream.CanSeek)
            {
                // An offset of 0 from End sets the position to the stream's length, so the next
                // write appends.
                stream.Seek(0, SeekOrigin.End);
            }
        }
    }
}
