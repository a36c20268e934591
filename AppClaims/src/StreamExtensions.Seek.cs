/*
 * Moves a stream to its start or end, doing nothing when the stream cannot seek, so callers need
 * not check CanSeek first.
 */
using System.IO;

namespace App.Claims
{
    internal static partial class StreamExtensions
    {
        public static void RewindIfSeekable(this Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
        }

        public static void SeekToEndIfSeekable(this Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.End);
            }
        }
    }
}
