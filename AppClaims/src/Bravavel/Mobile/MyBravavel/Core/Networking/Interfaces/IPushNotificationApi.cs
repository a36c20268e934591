/*
 * Declares the internal Refit contract for push notification registration. It has a liveness
 * probe, calls that register a device's PNS handle, refresh its created date and delete it, and a
 * call that posts a notification's status back. Each member-scoped call puts memberNumber and
 * suffix in a memberNumber/{…}/suffix/{…} route and reads a bool reply.
 */
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.PushNotifications;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    internal interface IPushNotificationApi : IBffApiClientInterface
    {
        /// <summary>
        /// A HEAD request with no cancellation token, so the caller cannot cancel it. Its reply has
        /// no body: a failed status throws, a success completes the task.
        /// </summary>
        [Head("/api/pushnotifications/isAlive")]
        Task IsAliveAsync();

        [Post("/api/pushnotifications/memberNumber/{memberNumber}/suffix/{suffix}/RegisterPnsHandle")]
        Task<bool> RegisterDevicePnsHandleAsync(
            long memberNumber,
            int suffix,
            [Body] DeviceRegistration request,
            CancellationToken token);

        [Put("/api/pushnotifications/memberNumber/{memberNumber}/suffix/{suffix}/UpdatePnsHandleCreatedDate")]
        Task<bool> UpdateDateForPnsHandleAsync(
            long memberNumber,
            int suffix,
            [Body] PushRegistration request,
            CancellationToken token);

        /// <summary>
        /// This DELETE carries a [Body], so the registration to remove travels in the request body
        /// rather than in the route.
        /// </summary>
        [Delete("/api/pushnotifications/memberNumber/{memberNumber}/suffix/{suffix}/DeleteDevicePnsHandle")]
        Task<bool> UnregisterPnsHandleAsync(
            long memberNumber,
            int suffix,
            [Body] DeletedDeviceRegistration request,
            CancellationToken token);

        /// <summary>
        /// Posts an OperationResult2 body to a comm-history route, and the bool reply is all the
        /// caller gets back.
        /// </summary>
        [Post("/api/pushnotifications/memberNumber/{memberNumber}/suffix/{suffix}/commhistory/notificationstatus")]
        Task<bool> UpdateStatusHubAsync(
            long memberNumber,
            int suffix,
            [Body] OperationResult2 request,
            CancellationToken token);
    }
}
