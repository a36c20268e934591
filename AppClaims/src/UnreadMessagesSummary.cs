namespace App.Claims
{
    /// <summary>
    /// Represents the unread messages count
    /// </summary>
    internal sealed class UnreadMessagesSummary : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnreadMessagesSummary"/> class.
        /// </summary>
        /// <param name="unreadMessageCount">The unread message count.</param>
        public UnreadMessagesSummary(int unreadMessageCount)
        {
            // Stored as given with no validation; the value is fixed for the lifetime of the
            // instance since the property has no setter.
            this.UnreadMessageCount = unreadMessageCount;
        }

        /// <summary>
        /// Gets the message count that are unread.
        /// </summary>
        /// <value>The unread conversation count.</value>
        public int UnreadMessageCount { get; }
    }
}
