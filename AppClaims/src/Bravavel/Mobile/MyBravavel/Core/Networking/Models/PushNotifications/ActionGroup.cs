/*
 * Notification action groups; NotificationReceivedOnDevice is 0 by order.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.PushNotifications
{
    internal enum ActionGroup
    {
        NotificationReceivedOnDevice,
        NotificationOpenedOnDevice
    }
}
