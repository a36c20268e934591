// Backend routes of IClaimApi for extras: each person's entitlements (services, waiting periods, limits, what is used
// and what remains) and the limits metadata.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server.Routes
{
    public static class ExtrasRoutes
    {
        public static void Map(WebApplication app)
        {
            // The suffix here is the person's on the membership (any person covered), not the signed-in one's.
            app.MapGet("/api/claim/membership/{memberNumber:long}/suffix/{suffix:int}/entitlements", (long memberNumber, int suffix, HttpContext context, MemoryStore store) =>
            {
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    var membership = store.FindMembership(account, memberNumber, null);
                    if (membership == null)
                    {
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }

                    var person = membership.PersonsCovered?.FirstOrDefault(p => p.Suffix == suffix);
                    return person == null ? Results.NotFound() : Api.Json(store.Entitlements(membership, person, DateTime.UtcNow.Date));
                }
            });

            app.MapGet("/api/claim/LimitsMetadata", (HttpContext context, MemoryStore store) =>
            {
                if (Api.SignedIn(context) == null)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    return Api.Json(store.LimitsMetadata);
                }
            });
        }
    }
}
