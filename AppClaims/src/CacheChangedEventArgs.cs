using System;

namespace App.Claims
{
    /// <summary>
    /// Carries the key and the old and new values of a changed cache entry
    /// </summary>
    public sealed class CacheChangedEventArgs : EventArgs
    {
        private readonly string key;
        private readonly object oldValue;
        private readonly object newValue;

        /// <summary>
        /// The old value is whatever was read before the write, possibly default for a missing
        /// entry; listeners compare it with the new value themselves.
        /// </summary>
        public CacheChangedEventArgs(string key, object oldValue, object newValue)
        {
            this.key = key;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>
        /// The key is the member-scoped storage key, not the caller's key.
        /// </summary>
        public string Key
        {
            get { return this.key; }
        }

        public object OldValue
        {
            get { return this.oldValue; }
        }

        public object NewValue
        {
            get { return this.newValue; }
        }
    }
}
