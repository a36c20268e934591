/*
 * Pairs a Guid token with a timestamp, and stamps the current UTC time when no timestamp is given.
 */
using System;

namespace App.Claims
{
    internal sealed class CacheEntry
    {
        /// <summary>
        /// Declared nullable, but each constructor assigns both properties.
        /// </summary>
        public Guid? Token { get; set; }

        public DateTime? Timestamp { get; set; }

        /// <summary>
        /// Delegates to the two-argument constructor with DateTime.UtcNow, so the entry carries its
        /// creation time.
        /// </summary>
        public CacheEntry(Guid token)
            : this(token, DateTime.UtcNow)
        {
        }

        public CacheEntry(Guid token, DateTime timestamp)
        {
            this.Token = token;
            this.Timestamp = timestamp;
        }
    }
}
