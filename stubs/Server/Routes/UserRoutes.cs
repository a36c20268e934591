// Backend routes of IIdentityManagementApi: session, memberships of the signed-in account, logout.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class UserRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/api/user/session", CreateSessionAsync);
            app.MapGet("/api/user/getMemberships", GetMemberships);
            app.MapDelete("/api/user/logout", Logout);
        }

        private static async Task<IResult> CreateSessionAsync(HttpContext context, MemoryStore store)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            var request = await Api.ReadJsonAsync<ClientInfo>(context.Request) ?? new ClientInfo();
            var number = request.MemberNumber ?? account.MembershipNumber;
            var suffix = request.Suffix ?? account.Suffix;
            if (!Guid.TryParse(context.Request.Headers["X-Correlation-Session"].ToString(), out var sessionId))
            {
                sessionId = Guid.NewGuid();
            }

            lock (store)
            {
                var membership = store.FindMembership(account, number, suffix);
                if (membership == null)
                {
                    return Api.Json(new MembershipResponse { Status = "NotInterestedParty" });
                }

                store.Sessions[sessionId] = new Session
                {
                    Id = sessionId,
                    Oid = account.Oid,
                    MembershipNumber = number,
                    Suffix = suffix,
                    Platform = request.Platform,
                    Version = request.Version,
                    Created = DateTimeOffset.UtcNow,
                };
                return Api.Json(new MembershipResponse { Membership = membership, Status = "Active" });
            }
        }

        private static IResult GetMemberships(HttpContext context, MemoryStore store)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                var records = store.Accounts
                    .Where(a => a.Oid == account.Oid && store.Memberships.ContainsKey(a.MembershipNumber))
                    .Select(a => new MembershipRecord
                    {
                        ProductName = store.Memberships[a.MembershipNumber].Cover?.PackageName,
                        MembershipNumber = a.MembershipNumber,
                        Suffix = a.Suffix,
                        Reference = a.MembershipNumber + "-" + a.Suffix,
                        Status = "Active",
                    })
                    .ToArray();

                // None: no content (the app reads a null list, and verifies the account's access to a policy).
                return records.Length == 0 ? Results.NoContent() : Api.Json(records);
            }
        }

        private static IResult Logout(HttpContext context, MemoryStore store)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                foreach (var id in store.Sessions.Values.Where(s => s.Oid == account.Oid).Select(s => s.Id).ToList())
                {
                    store.Sessions.Remove(id);
                }

                foreach (var handle in store.RefreshTokens.Where(r => r.Value.Oid == account.Oid).Select(r => r.Key).ToList())
                {
                    store.RefreshTokens.Remove(handle);
                }
            }

            return Results.NoContent();
        }
    }
}
