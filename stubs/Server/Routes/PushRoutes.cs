// Backend routes of IPushNotificationApi: a member's device registrations (register, refresh the date, delete) and
// the status of the notifications they received.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class PushRoutes
    {
        private const string Member = "/api/pushnotifications/memberNumber/{memberNumber:long}/suffix/{suffix:int}";

        public static void Map(WebApplication app)
        {
            app.MapMethods("/api/pushnotifications/isAlive", new[] { "HEAD" }, () => Results.Ok());
            app.MapPost(Member + "/RegisterPnsHandle", RegisterAsync);
            app.MapPut(Member + "/UpdatePnsHandleCreatedDate", UpdateDateAsync);
            app.MapDelete(Member + "/DeleteDevicePnsHandle", DeleteAsync);
            app.MapPost(Member + "/commhistory/notificationstatus", LogStatusAsync);
        }

        private static async Task<IResult> RegisterAsync(long memberNumber, int suffix, HttpContext context, MemoryStore store)
        {
            var request = await Api.ReadJsonAsync<DeviceRegistration>(context.Request);
            if (request == null || string.IsNullOrWhiteSpace(request.MobileAppInstallationTag) || string.IsNullOrWhiteSpace(request.PnsHandle) || string.IsNullOrWhiteSpace(request.PnsHandleHash))
            {
                return Results.BadRequest();
            }

            return WithMember(context, store, memberNumber, suffix, devices =>
            {
                devices.RemoveAll(d => d.MobileAppInstallationTag == request.MobileAppInstallationTag);
                devices.Add(request);
                return Api.Json(true);
            });
        }

        private static async Task<IResult> UpdateDateAsync(long memberNumber, int suffix, HttpContext context, MemoryStore store)
        {
            var request = await Api.ReadJsonAsync<PushRegistration>(context.Request);
            if (request == null)
            {
                return Results.BadRequest();
            }

            return WithMember(context, store, memberNumber, suffix, devices =>
            {
                var device = devices.Find(d => d.MobileAppInstallationTag == request.MobileAppInstallationTag && d.PnsHandleHash == request.PnsHandleHash);
                if (device == null)
                {
                    return Results.NotFound();
                }

                device.UpdatedDate = request.UpdatedDate;
                return Api.Json(true);
            });
        }

        private static async Task<IResult> DeleteAsync(long memberNumber, int suffix, HttpContext context, MemoryStore store)
        {
            var request = await Api.ReadJsonAsync<DeletedDeviceRegistration>(context.Request);
            if (request == null)
            {
                return Results.BadRequest();
            }

            return WithMember(context, store, memberNumber, suffix, devices =>
                devices.RemoveAll(d => d.MobileAppInstallationTag == request.MobileAppInstallationTag && d.PnsHandleHash == request.PnsHandleHash) > 0
                    ? Api.Json(true)
                    : Results.NotFound());
        }

        private static async Task<IResult> LogStatusAsync(long memberNumber, int suffix, HttpContext context, MemoryStore store)
        {
            var status = await Api.ReadJsonAsync<NotificationStatus>(context.Request);
            if (status == null || string.IsNullOrWhiteSpace(status.Action))
            {
                return Results.BadRequest();
            }

            return WithMember(context, store, memberNumber, suffix, devices =>
            {
                store.NotificationStatuses.Add((memberNumber, suffix, status));
                return Api.Json(true);
            });
        }

        // Runs the change on the member's devices, under lock, for a signed-in account that is that member.
        private static IResult WithMember(HttpContext context, MemoryStore store, long memberNumber, int suffix, Func<List<DeviceRegistration>, IResult> change) =>
            Api.ForMembership(context, store, memberNumber, suffix, (account, membership) =>
            {
                if (!store.PushRegistrations.TryGetValue((memberNumber, suffix), out var devices))
                {
                    store.PushRegistrations[(memberNumber, suffix)] = devices = new List<DeviceRegistration>();
                }

                return change(devices);
            });
    }
}
