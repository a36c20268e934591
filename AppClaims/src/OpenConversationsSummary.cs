namespace App.Claims
{
    /// <summary>
    /// Badge count for ongoing Active conversations
    /// </summary>
    internal sealed class OpenConversationsSummary : MessageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenConversationsSummary"/> class.
        /// </summary>
        /// <param name="activeConversationsCount">The count of active conversations.</param>
        public OpenConversationsSummary(int activeConversationsCount)
        {
            // The count is stored as given; no range check is made, so a negative value passes
            // through unchanged.
            this.OpenConversationsCount = activeConversationsCount;
        }

        /// <summary>
        /// Gets the active conversations count.
        /// </summary>
        /// <value>The conversation count.</value>
        public int OpenConversationsCount { get; }
    }
}
