/*
 * Set of identifiers for a messaging session that cannot be changed once built. Because the
 * setters are private, Create is the only way to fill them.
 */
namespace App.Claims
{
    public sealed class MessagingParameters
    {
        public int? CampaignId { get; private set; }

        public int? EngagementId { get; private set; }

        public string ContextId { get; private set; }

        public string SessionId { get; private set; }

        public string VisitorId { get; private set; }

        /// <summary>
        /// Copies each argument as given and keeps nulls, so any of the five values may be absent.
        /// </summary>
        public static MessagingParameters Create(int? campaignId, int? engagementId, string contextId, string sessionId, string visitorId)
        {
            return new MessagingParameters
            {
                CampaignId = campaignId,
                EngagementId = engagementId,
                ContextId = contextId,
                SessionId = sessionId,
                VisitorId = visitorId,
            };
        }
    }
}
