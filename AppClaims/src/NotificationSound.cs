/*
 * Sound for a notification; IDeviceCapabilities.PlayNotification takes one.
 */
namespace App.Claims
{
    public enum NotificationSound
    {
        Default = 0,
        Alert = 1,
    }
}
