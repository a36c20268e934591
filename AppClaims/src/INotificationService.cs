using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Simple interface for notifications.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Gets a value indicating whether notifications can be sent.
        /// </summary>
        bool CanNotify { get; }

        /// <summary>
        /// Gets a value indicating whether notifications are allowed for android.
        /// </summary>
        /// <returns> Gets a value indicating whether notifications are allowed. </returns>
        Task<bool> AreNotificationsAllowedAsync();

        /// <summary>
        /// Publish a delayed notification.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="deliveryTime">The delivery time in UTC time.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <returns> An awaitable task. </returns>
        Task PublishDelayedNotificationAsync(int notificationId, DateTime deliveryTime, string title, string message);

        /// <summary>
        /// Publish a notification.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <returns> An awaitable task. </returns>
        Task PublishNotificationAsync(int notificationId, string title, string message);

        /// <summary>
        /// Publish a notification.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="navigationUri"> The navigation URI on tapping the notification. </param>
        /// <returns> An awaitable task. </returns>
        Task PublishNotificationAsync(int notificationId, string title, string message, string navigationUri);

        /// <summary>
        /// Cancels all notifications.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task CancelNotificationsAsync();

        /// <summary>
        /// Cancels notifications for the given notification IDs.
        /// </summary>
        /// <param name="notificationIds">The notification identifiers.</param>
        /// <returns>An awaitable task.</returns>
        Task CancelNotificationAsync(params int[] notificationIds);
    }
}
