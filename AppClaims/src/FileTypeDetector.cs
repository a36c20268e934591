using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Claims
{
    /// <summary>
    /// Class for all identification of file signatures.
    /// </summary>
    internal sealed partial class FileTypeDetector
    {
        /// <summary>
        /// Get a list of all file signatures.
        /// </summary>
        private static readonly IList<StoredFileData> ImageSignatures;
        private static readonly NullableByteComparer ByteComparer;

        /// <summary>
        /// Initializes static members of the <see cref="FileTypeDetector"/> class.
        /// </summary>
        static FileTypeDetector()
        {
            // The last argument is how many offsets past the start IsMatch may slide the pattern.
            // The PDF pattern may begin anywhere in the first 1020 bytes; all others must sit at
            // offset 0. A null byte in a pattern matches any value.
            var signatures = new List<StoredFileData>
            {
                new StoredFileData("BMP", "Image/Bmp", new byte?[] { 66, 77 }, 0),
                new StoredFileData("PNG", "Image/Png", new byte?[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0),
                new StoredFileData("PDF", "Image/Pdf", new byte?[] { 37, 80, 68, 70 }, 1019),
                new StoredFileData("JPEG", "Image/Jpeg", new byte?[] { 255, 216, 255, 224, null, null, 74, 70, 73, 70, 0 }, 0),
                new StoredFileData("GIF-1", "Image/Gif", new byte?[] { 71, 73, 70, 56, 55, 97 }, 0),
                new StoredFileData("GIF-2", "Image/Gif", new byte?[] { 71, 73, 70, 56, 57, 97 }, 0),
            };

            // Signatures with the smallest search window are tried first, then shorter byte
            // patterns, so GetFileType returns the first match in that order. BMP, PNG, JPEG and
            // GIF (window 0) are therefore tried before PDF (window 1019).
            ImageSignatures = signatures.OrderBy(s => s.Length).ThenBy(s => s.Data.Length).ToList();
            ByteComparer = new NullableByteComparer();
        }

        /// <summary>
        /// The get file type.
        /// </summary>
        /// <param name="imageStream">The image stream.</param>
        /// <returns>It returns the file type based on the signature.</returns>
        public StoredFileData GetFileType(Stream imageStream)
        {
            if (imageStream == null)
            {
                throw new ArgumentNullException(nameof(imageStream));
            }

            // A stream not at the start can only be rewound if it supports seeking.
            if (!imageStream.CanRead || (imageStream.Position != 0 && !imageStream.CanSeek))
            {
                throw new ArgumentException("Can't read from supplied stream", nameof(imageStream));
            }

            if (imageStream.Position != 0)
            {
                imageStream.Seek(0, SeekOrigin.Begin);
            }

            // 1024 bytes covers the widest search: the PDF window of 1019 plus its 4-byte pattern
            // needs bytes up to index 1022. Bytes not filled by a short stream stay zero.
            var fileBytes = new byte[1024];

            // A single Read may return fewer bytes than asked for. Any unread tail stays zero and
            // is compared as data.
            imageStream.Read(fileBytes, 0, fileBytes.Length);

            var type = ImageSignatures
                .FirstOrDefault(f => IsMatch(f, fileBytes));

            // Callers get StoredFileData.Empty rather than null when no signature matches.
            return type ?? StoredFileData.Empty;
        }

        /// <summary>
        /// Get all file types matching the stream.
        /// </summary>
        /// <param name="imageStream">The image stream.</param>
        /// <returns>It returns the matching file types.</returns>
        public IEnumerable<StoredFileData> GetMatchingTypes(Stream imageStream)
        {
            if (imageStream == null)
            {
                throw new ArgumentNullException(nameof(imageStream));
            }

            if (!imageStream.CanRead || (imageStream.Position != 0 && !imageStream.CanSeek))
            {
                throw new ArgumentException("Can't read from supplied stream", nameof(imageStream));
            }

            if (imageStream.Position != 0)
            {
                imageStream.Seek(0, SeekOrigin.Begin);
            }

            var fileBytes = new byte[1024];

            imageStream.Read(fileBytes, 0, fileBytes.Length);

            // The query is lazy, but the bytes have already been read into fileBytes, so
            // enumerating it later does not touch the stream again.
            return ImageSignatures.Where(f => IsMatch(f, fileBytes));
        }

        /// <summary>
        /// This method is used to get if the data matches the signature.
        /// </summary>
        /// <param name="imageSignature">The input signature.</param>
        /// <param name="imageData">The image data.</param>
        /// <returns>It returns true/false.</returns>
        private static bool IsMatch(StoredFileData imageSignature, byte[] imageData)
        {
            // The slide runs from offset 0 to imageSignature.Length inclusive. For a window of 0
            // only offset 0 is tested; for 1019 there are 1020 offsets.
            var i = 0;

            do
            {
                // Near the end of the buffer, Take yields fewer bytes than the pattern, so
                // SequenceEqual fails on length and the slide cannot run past the array.
                var data = imageData.Skip(i).Take(imageSignature.Data.Length);

                var isMatch = Enumerable.SequenceEqual(data.Cast<byte?>(), imageSignature.Data, ByteComparer);

                if (isMatch)
                {
                    return true;
                }

                i++;
            }
            while (i <= imageSignature.Length);

            return false;
        }

        /// <summary>
        /// Class for initializing the comparer.
        /// </summary>
        private class NullableByteComparer : IEqualityComparer<byte?>
        {
            /// <summary>
            /// Check if the two values are equal; a missing value matches anything.
            /// </summary>
            /// <param name="firstSignature">The first input.</param>
            /// <param name="secondSignature">The second input.</param>
            /// <returns>It returns true/false.</returns>
            public bool Equals(byte? firstSignature, byte? secondSignature)
            {
                if (firstSignature.HasValue && secondSignature.HasValue)
                {
                    return firstSignature.GetValueOrDefault() == secondSignature.GetValueOrDefault();
                }

                // A null on either side counts as equal; this is what makes the JPEG pattern's
                // null positions wildcards.
                return true;
            }

            /// <summary>
            /// Get the hash.
            /// </summary>
            /// <param name="signature">The input signature.</param>
            /// <returns>It returns the hash value.</returns>
            public int GetHashCode(byte? signature)
            {
                // Null hashes like 0 even though it equals every byte. That is consistent with
                // SequenceEqual, which uses only Equals, but not with hash-based lookups.
                return signature.GetValueOrDefault().GetHashCode();
            }
        }
    }
}
