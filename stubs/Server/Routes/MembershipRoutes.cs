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
                Api.ForMembership(context, store, memberNumber, suffix, (account, membership) => Api.Json(membership)));
        }
    }
}
