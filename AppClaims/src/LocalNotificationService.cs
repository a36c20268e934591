/*
 * Publishes claim notifications through the injected notification service, using the same
 * notification id for both kinds. The failure notification adds a navigation target built from two
 * string-table values followed by the claim id. The general one carries only a title and message.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    ///     Publishes local notifications about claims.
    /// </summary>
    internal sealed class LocalNotificationService : ILocalNotifier
    {
        private const string UnsubmittedClaimPath = "://history/unsubmitted?claimnumber=";
        private const int NotificationId = 10178;

        private readonly Lazy<INotificationService> notificationService;

        public LocalNotificationService(Lazy<INotificationService> notificationService)
        {
            this.notificationService = notificationService;
        }

        public async Task PublishFailedLocalNotificationAsync(Guid claimId)
        {
            // Title and body come from localized resources; only the link varies with claimId,
            // which is formatted in the Guid's default form.
            await this.notificationService.Value.PublishNotificationAsync(
                NotificationId,
                AppResources.ClaimSubmissionMessageFailedTitle,
                AppResources.ClaimSubmissionMessageFailedBody,
                $"{StringTable3.Get(59860)}{StringTable3.Get(59821)}{claimId}");
        }

        public async Task PublishLocalNotificationAsync(string title, string message)
        {
            await this.notificationService.Value.PublishNotificationAsync(NotificationId, title, message);
        }
    }
}
