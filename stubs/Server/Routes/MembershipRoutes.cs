// Backend routes of IMembershipApi: the membership snapshot; and the learn-more page of the member's domestic GP service
// (the connected-care item's connectedCareUrl), which the app opens in a browser tab.
using System.Text;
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

            app.MapGet(MemoryStore.DomesticGpPagePath, () => Results.Content(
                "<!DOCTYPE html><html><head><title>Domestic GP</title></head><body><p>See a GP by phone or video, as part of your"
                + " cover.</p></body></html>", "text/html", Encoding.UTF8));
        }
    }
}
