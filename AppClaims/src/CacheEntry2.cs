/*
 * Keeps one cached value with its key, timestamps and size, and works out its age and idle time
 * from the current UTC clock on each read. It also pairs a stream callback with an error callback
 * that take the same first argument type.
 */
using System;

namespace App.Claims
{
    internal sealed class CacheEntry2<T>
    {
        private T value;
        private string key;
        private DateTime created;
        private DateTime lastAccessed;
        private long size;

        public T Value
        {
            get => value;
            set => this.value = value;
        }

        public string Key
        {
            get => key;
            set => key = value;
        }

        public DateTime Created
        {
            get => created;
            set => created = value;
        }

        public DateTime LastAccessed
        {
            get => lastAccessed;
            set => lastAccessed = value;
        }

        public long Size
        {
            get => size;
            set => size = value;
        }

        /// <summary>
        /// Measured against UtcNow, so Created must be stored in UTC: created at 10:00 UTC and read
        /// at 10:05 UTC gives five minutes.
        /// </summary>
        public TimeSpan Age => DateTime.UtcNow - Created;

        /// <summary>
        /// Also UTC-based, so LastAccessed must be updated in UTC on each access.
        /// </summary>
        public TimeSpan IdleTime => DateTime.UtcNow - LastAccessed;
    }

    internal sealed class StreamCallbacks<T>
    {
        private readonly System.Action<T, System.IO.Stream> streamHandler;
        private readonly System.Action<T, System.Exception> errorHandler;

        /// <summary>
        /// Both delegates are stored as given, with no null check.
        /// </summary>
        public StreamCallbacks(System.Action<T, System.IO.Stream> streamHandler, System.Action<T, System.Exception> errorHandler)
        {
            this.streamHandler = streamHandler;
            this.errorHandler = errorHandler;
        }

        public System.Action<T, System.IO.Stream> StreamHandler
        {
            get => streamHandler;
        }

        public System.Action<T, System.Exception> ErrorHandler
        {
            get => errorHandler;
        }
    }
}
