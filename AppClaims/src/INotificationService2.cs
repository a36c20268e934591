/*
 * Notification contract: check whether notifying is allowed, publish now or at a set time under an
 * integer id with an optional payload, and cancel all or chosen ids.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface INotificationService2
    {
        bool CanNotify { get; }

        Task<bool> AreNotificationsAllowedAsync();

        Task PublishDelayedNotificationAsync(int id, DateTime notifyTime, string title, string message);

        Task PublishNotificationAsync(int id, string title, string message);

        Task PublishNotificationAsync(int id, string title, string message, string payload);

        Task CancelNotificationsAsync();

        Task CancelNotificationAsync(params int[] ids);
    }
}
