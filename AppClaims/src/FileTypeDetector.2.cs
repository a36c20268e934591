using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Claims
{
    internal sealed class FileTypeDetector
    {
        /// <summary>
        /// Stores a set of known file signatures.
        /// </summary>
        private static readonly IList<FileType> knownFileTypes;

        /// <summary>
        /// Compares signature bytes, treating a missing byte as a wildcard.
        /// </summary>
        private static readonly NullableByteComparer nullableByteComparer;

        /// <summary>
        /// Initializes static members of the <see cref="FileTypeDetector" /> class.
        /// </summary>
        static FileTypeDetector()
        {
            List<FileType> fileTypeList = new List<FileType>();

            fileTypeList.Add(new FileType(
                "Windows bitmap",
                "BM",

                new byte?[]
                {
                    0x42, 0x4D,
                }));

            fileTypeList.Add(new FileType(
                "Portable Network Graphics",
                "89 50 4E 47 0D 0A 1A 0A",

                new byte?[]
                {
                    0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A,
                }));

            fileTypeList.Add(new FileType(
                "JFIF-JPEG",
                "FF D8 FF E0 xx xx 4A 46 49 46 00",

                new byte?[]
                {
                    0xFF, 0xD8, 0xFF, 0xE0, null, null, 0x4A, 0x46, 0x49, 0x46, 0x00,
                }));

            fileTypeList.Add(new FileType(
                "GIF87a",
                "FF D8 FF EE",
                new byte?[]
                {
                    0x47, 0x49, 0x46, 0x38, 0x37, 0x61,
                }));

            fileTypeList.Add(new FileType(
                "GIF89a",
                "FF D8 FF EE",

                new byte?[]
                {
                    0x47, 0x49, 0x46, 0x38, 0x39, 0x61,
                }));

            fileTypeList.Add(new FileType(
                "%PDF",
                "FF D8 FF DB",
                new byte?[] { 0x25, 0x50, 0x44, 0x46 },
                1019));

            // Sorting by offset, then by signature length, makes Detect return the first match in
            // that order. A shorter signature wins over a longer one that also matches at the same
            // offset.
            knownFileTypes = fileTypeList
                .OrderBy(x => x.Offset)
                .ThenBy(x => x.Signature.Length)
                .ToList();

            nullableByteComparer = new NullableByteComparer();
        }

        /// <summary>
        /// Gets the correct type of the file based on its file signature.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> type.</param>
        /// <returns>
        /// Returns a <see cref="FileType"/> type.
        /// </returns>
        public FileType Detect(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            else if (!stream.CanRead || stream.Position != 0 && !stream.CanSeek)
            {
                throw new ArgumentException("Stream should be seekable!", nameof(stream));
            }

            if (stream.Position != 0)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            byte[] header = new byte[1024];
            // A single Read may return fewer than 1024 bytes. Any unfilled bytes stay zero, so a
            // short or empty file can only match signatures that fit in the bytes actually read.
            stream.Read(header, 0, header.Length);
            // When nothing matches, FileType.Unknown is returned instead of null.
            return knownFileTypes
                .FirstOrDefault(fileTypeFound => MatchesSignature(fileTypeFound, header)) ?? FileType.Unknown;
        }

        /// <summary>
        /// Gets all the matches file types based on its file signature.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> type.</param>
        /// <returns>
        /// Returns an <see cref="IEnumerable{FileType}"/> type.
        /// </returns>
        public IEnumerable<FileType> DetectAll(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            else if (!stream.CanRead || stream.Position != 0 && !stream.CanSeek)
            {
                throw new ArgumentException("Stream should be seekable!", nameof(stream));
            }

            if (stream.Position != 0)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            byte[] header = new byte[1024];
            stream.Read(header, 0, header.Length);
            // The query is deferred, but it only reads the header array, so later changes to the
            // stream do not affect the result.
            return knownFileTypes.Where(fileTypeFound => MatchesSignature(fileTypeFound, header));
        }

        /// <summary>
        /// Checks if the start of the given file matches with the file signature.
        /// </summary>
        /// <param name="fileType">A <see cref="FileType"/> type.</param>
        /// <param name="header">A <see cref="byte"/> array.</param>
        /// <returns>Returns a <see cref="bool"/> type.</returns>
        private static bool MatchesSignature(FileType fileType, byte[] header)
        {
            // The do-while always tests position 0. It then keeps testing up to and including
            // fileType.Offset, so Offset is the highest start position checked, not a fixed one.
            int i = 0;

            do
            {
                // Near the end of the header, Take returns fewer bytes than the signature length.
                // SequenceEqual then fails because the lengths differ, so a partial signature
                // never counts as a match.
                if (header
                    .Skip(i)
                    .Take(fileType.Signature.Length)
                    .Cast<byte?>()
                    .SequenceEqual(fileType.Signature, nullableByteComparer))
                {
                    return true;
                }
            }
            while (++i <= fileType.Offset);

            return false;
        }
        
        private class NullableByteComparer : IEqualityComparer<byte?>
        {
            public bool Equals(byte? x, byte? y)
            {
                // A null on either side matches any byte. That makes this comparer unsuitable for
                // hashing or dictionary use.
                return x.HasValue && y.HasValue
                    ? x.GetValueOrDefault() == y.GetValueOrDefault()
                    : true;
            }

            public int GetHashCode(byte? obj)
            {
                // Nulls hash as 0, but that stays consistent only with this comparer's equality
                // when the comparer is not used in hashed collections.
                return obj.GetValueOrDefault().GetHashCode();
            }
        }
    }
}
