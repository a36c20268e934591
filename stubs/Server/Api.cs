// Helpers the backend routes share: JSON with Newtonsoft.Json (the app's serializer) and the signed-in account.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Stubs.Server.SignIn;

namespace Stubs.Server
{
    public static class Api
    {
        public static IResult Json(object value, int status = StatusCodes.Status200OK) =>
            Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        public static async Task<T> ReadJsonAsync<T>(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text);
        }

        // The account whose valid bearer token the request carries, or null.
        public static Account SignedIn(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var payload = context.RequestServices.GetRequiredService<TokenIssuer>().Read(header.Substring(7).Trim());
            if (payload == null || !Guid.TryParse(payload.Value<string>("sub"), out var oid))
            {
                return null;
            }

            var store = context.RequestServices.GetRequiredService<MemoryStore>();
            lock (store)
            {
                return store.FindAccount(oid);
            }
        }

        // Runs the route under the store's lock for the signed-in account on a membership it holds (by default its first;
        // with no suffix, its row on that membership): 401 without a signed-in account, 403 for a membership it doesn't hold.
        public static IResult ForMembership(HttpContext context, MemoryStore store, long? memberNumber, int? suffix, Func<Account, Models.MembershipInfo, IResult> route)
        {
            var account = SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                var membership = memberNumber == null
                    ? store.FindMembership(account, account.MembershipNumber, account.Suffix)
                    : store.FindMembership(account, memberNumber.Value, suffix);
                return membership == null ? Results.StatusCode(StatusCodes.Status403Forbidden) : route(account, membership);
            }
        }
    }
}
