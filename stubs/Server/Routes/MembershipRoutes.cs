// Backend routes of IMembershipApi: the membership snapshot.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server.Routes
{
    public static class MembershipRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/api/membership/{memberNumber:long}/suffix/{suffix:int}/snapshot", (long memberNumber, int suffix, HttpContext context, MemoryStore store) =>
            {
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    var membership = store.FindMembership(account, memberNumber, suffix);
                    return membership == null ? Results.StatusCode(StatusCodes.Status403Forbidden) : Api.Json(membership);
                }
            });
        }
    }
}
