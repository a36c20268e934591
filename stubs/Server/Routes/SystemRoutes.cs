// Backend routes of ISystemApi: health, configuration for the app build, system metadata (pinning keys).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server.Routes
{
    public static class SystemRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapMethods("/api/system/isAlive", new[] { "HEAD" }, () => Results.Ok());

            app.MapGet("/api/system/configuration", (MemoryStore store) =>
            {
                lock (store)
                {
                    return Api.Json(store.Configuration);
                }
            });

            app.MapGet("/api/system/Metadata/System", (HttpContext context, MemoryStore store) =>
            {
                if (Api.SignedIn(context) == null)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    return Api.Json(store.Pinning);
                }
            });
        }
    }
}
