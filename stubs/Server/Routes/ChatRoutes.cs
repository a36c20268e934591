// Backend routes of the chat (ILivePersonApi): the signed-in member's JWT for the messaging SDK's authentication,
// for the current membership or for a membership and suffix the member holds.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Stubs.Server.SignIn;

namespace Stubs.Server.Routes
{
    public static class ChatRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/api/liveperson/accessJWT", (HttpContext context, MemoryStore store, TokenIssuer issuer) =>
                Api.ForMembership(context, store, null, null, (account, membership) => Jwt(context, issuer, account, membership, account.MembershipNumber, account.Suffix)));

            app.MapGet("/api/liveperson/accessJWT/membership/{memberNumber:long}/suffix/{suffix:int}", (long memberNumber, int suffix, HttpContext context, MemoryStore store, TokenIssuer issuer) =>
                Api.ForMembership(context, store, memberNumber, suffix, (account, membership) => Jwt(context, issuer, account, membership, memberNumber, suffix)));
        }

        // A JWT naming the member, signed by the server's key, for the SDK to authenticate the conversation with.
        private static IResult Jwt(HttpContext context, TokenIssuer issuer, Account account, Models.MembershipInfo membership, long memberNumber, int suffix)
        {
            var now = DateTimeOffset.UtcNow;
            return Results.Text(issuer.Sign(new JObject
            {
                ["iss"] = context.Request.Scheme + "://" + context.Request.Host,
                ["sub"] = account.Oid.ToString(),
                ["iat"] = now.ToUnixTimeSeconds(),
                ["exp"] = (now + issuer.AccessTokenLifetime).ToUnixTimeSeconds(),
                ["name"] = membership.LoggedInPerson?.FullName,
                ["email"] = account.Email,
                ["memberNumber"] = memberNumber.ToString(),
                ["memberSuffix"] = suffix.ToString(),
            }));
        }
    }
}
