/*
 * String keys for the fields of a notification payload, such as title, body and redirect data.
 */
namespace App.Claims
{
    static class NotificationPayloadKeys
    {
        /// <summary>
        /// Keys are case-sensitive strings, so a lookup must match each value exactly.
        /// </summary>
        public const string Data = "data";
        public const string MemberHash = "member_hash";
        public const string AiTag = "ai_tag";
        public const string CorrelationId = "correlation_id";
        public const string CategoryTag = "category_tag";
        public const string ReceivedDate = "received_date";
        public const string Title = "title";
        public const string Subtitle = "subtitle";
        public const string Body = "body";
        public const string AppRedirectToSchema = "app_redirect_to_schema";
        /// <summary>
        /// Unlike the other snake_case values, this one is PascalCase, and it must be matched
        /// exactly as written.
        /// </summary>
        public const string RedirectKey = "NotificationRedirectKey";
        public const string IsTargetedToUser = "is_targeted_to_user";
    }
}
