/*
 * String keys used to read fields of a notification payload. They are const, so their values are
 * copied into each calling site at compile time, and changing a value needs a rebuild of every
 * user.
 */
namespace App.Claims
{
    /// <summary>
    /// Keys of the notification payload.
    /// </summary>
    internal static class NotificationKeys
    {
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
        /// Unlike the other keys, which are lowercase with underscores, this one is PascalCase and
        /// must be matched exactly as written.
        /// </summary>
        public const string RedirectKeyName = "NotificationRedirectKey";
        public const string IsTargetedToUser = "is_targeted_to_user";
        public const string HashedOid = "hashed_oid";
        public const string ExtraData = "extra_data";
    }
}
