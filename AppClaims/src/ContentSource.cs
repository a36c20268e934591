/*
 * Pairs a stream with an optional content type in an immutable value that stores both exactly as
 * given.
 */
using System.IO;

namespace App.Claims
{
    public struct ContentSource
    {
        private readonly Stream content;
        private readonly string contentType;

        /// <summary>
        /// An omitted contentType is null, as are both values in default(ContentSource).
        /// </summary>
        public ContentSource(Stream content, string contentType = default)
        {
            this.content = content;
            this.contentType = contentType;
        }

        public readonly Stream Content => content;
        public readonly string ContentType => contentType;
    }
}
