/*
 * Notification priority levels, from Low at zero up to Urgent at 3.
 */
namespace App.Claims
{
    internal enum NotificationPriority
    {
        Low,
        Normal,
        High,
        Urgent,
    }
}
