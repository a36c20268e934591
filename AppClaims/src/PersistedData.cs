/*
 * Key strings for persisted push-notification tag values: the last update date, the app
 * installations and the push handle hash.
 */
namespace App.Claims
{
    internal static class PersistedData
    {
        public const string PushNotificationsTagLastUpdatedDate = "PushNotificationsTagLastUpdatedDate";
        public const string PushNotificationsTagMobileAppInstallations = "PushNotificationsTagMobileAppInstallations";
        public const string PushNotificationsTagPnsHandleHash = "PushNotificationsTagPnsHandleHash";
    }
}
