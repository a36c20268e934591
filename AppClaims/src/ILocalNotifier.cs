/*
 * Publishes local notifications, either a failure keyed by an upload Guid or a title and message.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    internal interface ILocalNotifier
    {
        Task PublishFailedLocalNotificationAsync(Guid uploadId);

        Task PublishLocalNotificationAsync(string title, string message);
    }
}
