/*
 * Holds a push notification data source together with a notification content target.
 */
namespace App.Claims {
    public class RatingContext {
        public PushNotificationData Source { get; set; }

        public NotificationContent Target { get; set; }
    }
}
