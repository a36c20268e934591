// Backend routes of IIdentityManagementApi's access verification (linking another policy to the signed-in account)
// and the verification page the app's web view opens: the member gives the policy's number and their date of birth;
// a match links the policy (it then shows in /api/user/getMemberships) and the page goes on to the app's return
// address; three wrong answers end the session.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class AccessVerificationRoutes
    {
        private const string PagePath = "/access-verification/";

        public static void Map(WebApplication app)
        {
            app.MapPost("/api/user/initiateAccessVerification", async (HttpContext context, MemoryStore store) =>
            {
                var returnUrl = await Api.ReadJsonAsync<string>(context.Request);
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                if (!Uri.TryCreate(returnUrl, UriKind.Absolute, out _))
                {
                    return Results.BadRequest();
                }

                var verification = new Verification { SessionId = Guid.NewGuid().ToString("N"), Oid = account.Oid, ReturnUrl = returnUrl };
                lock (store)
                {
                    store.Verifications[verification.SessionId] = verification;
                }

                var page = context.Request.Scheme + "://" + context.Request.Host + PagePath + verification.SessionId;
                return Api.Json(new AccessVerificationSession { SessionId = verification.SessionId, AccessVerificationUrl = page });
            });

            app.MapPost("/api/user/completeAccessVerification", async (HttpContext context, MemoryStore store) =>
            {
                var sessionId = await Api.ReadJsonAsync<string>(context.Request);
                var account = Api.SignedIn(context);
                if (account == null)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    if (sessionId == null || !store.Verifications.TryGetValue(sessionId, out var verification) || verification.Oid != account.Oid)
                    {
                        return Api.Json(1);
                    }

                    store.Verifications.Remove(sessionId);
                    return Api.Json(verification.Status);
                }
            });

            // The web view opens the page with a form post (SessionId, Token); the member's answers come back to it.
            app.MapMethods(PagePath + "{sessionId}", new[] { "GET", "POST" }, async (string sessionId, HttpContext context, MemoryStore store) =>
            {
                var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
                lock (store)
                {
                    if (!store.Verifications.TryGetValue(sessionId, out var verification) || verification.Status != 2)
                    {
                        return Html(HttpStatusCode.NotFound, "<p class=\"error\">This verification has ended.</p>");
                    }

                    if (form == null || !form.ContainsKey("membershipNumber"))
                    {
                        return Html(HttpStatusCode.OK, Form(sessionId, null));
                    }

                    bool linked = long.TryParse(form["membershipNumber"], out var number)
                        && DateTime.TryParseExact(form["dateOfBirth"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateOfBirth)
                        && store.TryLink(verification.Oid, number, dateOfBirth);
                    if (!linked && ++verification.FailedAttempts < MemoryStore.VerificationAttempts)
                    {
                        return Html(HttpStatusCode.OK, Form(sessionId, "The details don't match a policy you're on."));
                    }

                    verification.Status = linked ? 0 : 3;
                    return Results.Redirect(verification.ReturnUrl + (verification.ReturnUrl.Contains('?') ? "&" : "?") + "status=" + verification.Status);
                }
            });
        }

        private static string Form(string sessionId, string error)
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>Verify your policy</title></head><body><h1>Verify your policy</h1>");
            if (error != null)
            {
                html.Append("<p class=\"error\">").Append(WebUtility.HtmlEncode(error)).Append("</p>");
            }

            html.Append("<form id=\"verify\" method=\"post\" action=\"").Append(PagePath).Append(WebUtility.HtmlEncode(sessionId)).Append("\">");
            html.Append("<label>Membership number <input type=\"text\" name=\"membershipNumber\"/></label>");
            html.Append("<label>Date of birth (YYYY-MM-DD) <input type=\"text\" name=\"dateOfBirth\"/></label>");
            html.Append("<button type=\"submit\">Verify</button></form></body></html>");
            return html.ToString();
        }

        private static IResult Html(HttpStatusCode status, string body) => Results.Content(body, "text/html", Encoding.UTF8, (int)status);
    }
}
