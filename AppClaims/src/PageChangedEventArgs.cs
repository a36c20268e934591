using System;

namespace App.Claims
{
    /// <summary>
    /// Carries the key and the old and new value when a cache entry is stored.
    /// </summary>
    public sealed class PageChangedEventArgs : EventArgs
    {
        private readonly string key;

        private readonly object oldValue;

        private readonly object newValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageChangedEventArgs"/> class.
        /// </summary>
        /// <param name="key">key as string.</param>
        /// <param name="oldValue">Old value for key.</param>
        /// <param name="newValue">New value for key.</param>
        public PageChangedEventArgs(string key, object oldValue, object newValue)
        {
            // Key is the member-specific key, not the key the caller passed.
            this.key = key;
            // OldValue may be null when nothing was read for the key.
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key => key;

        /// <summary>
        /// Gets the oldValue.
        /// </summary>
        public object OldValue => oldValue;

        /// <summary>
        /// Gets the newValue.
        /// </summary>
        public object NewValue => newValue;
    }
}
