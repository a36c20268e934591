// Backend routes of the home and cover screens: the home screen's notices (IMembershipApi), the single sign-on token
// for the member website (IIdentityManagementApi.GetWebSsoTokenAsync) and the website's page that takes it, the
// product sheets the membership snapshot links to, and the learn-more page of its domestic GP service (connected care).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;
using Stubs.Server.SignIn;

namespace Stubs.Server.Routes
{
    public static class CoverRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/api/membership/{memberNumber:long}/suffix/{suffix:int}/messages/home", HomeMessages);
            app.MapPost("/api/user/blueKeySso", IssueSsoTokenAsync);
            app.MapGet("/sso", SignInWithToken);
            app.MapMethods("/products/{optId}/sheet.pdf", new[] { "GET", "HEAD" }, ProductSheet);
            app.MapGet(MemoryStore.DomesticGpPagePath, () => Page(StatusCodes.Status200OK, "Domestic GP", "See a GP by phone or video, as part of your cover."));
        }

        private static IResult HomeMessages(long memberNumber, int suffix, HttpContext context, MemoryStore store) =>
            Api.ForMembership(context, store, memberNumber, suffix, (account, membership) =>
                Api.Json(store.Notices.GetValueOrDefault(memberNumber) ?? new List<MembershipNotice>()));

        private static async Task<IResult> IssueSsoTokenAsync(HttpContext context, MemoryStore store)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            var identity = await Api.ReadJsonAsync<MembershipIdentity>(context.Request);
            lock (store)
            {
                if (identity == null || store.FindMembership(account, identity.MembershipNumber, identity.Suffix) == null)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var token = TokenIssuer.NewHandle();
                store.SsoTokens[token] = new SsoGrant
                {
                    Oid = account.Oid,
                    MembershipNumber = identity.MembershipNumber,
                    Suffix = identity.Suffix,
                    Expires = DateTimeOffset.UtcNow + MemoryStore.SsoTokenLifetime,
                };
                return Results.Text(token);
            }
        }

        // The member website's sign-in by token: each token signs in once, within its lifetime, and the page the
        // app asked for (ReturnUrl) opens for that member.
        private static IResult SignInWithToken(string token, string returnUrl, MemoryStore store)
        {
            lock (store)
            {
                if (token == null || !store.SsoTokens.Remove(token, out var grant) || grant.Expires < DateTimeOffset.UtcNow)
                {
                    return Page(StatusCodes.Status401Unauthorized, "Sign in", "This link has expired. Sign in to continue.");
                }

                var membership = store.Memberships.GetValueOrDefault(grant.MembershipNumber);
                var name = membership?.LoggedInPerson?.FullName ?? store.FindAccount(grant.Oid)?.Username;
                return Page(StatusCodes.Status200OK, "Member services", "Signed in as " + name + " (membership " + grant.MembershipNumber + "): " + (returnUrl ?? string.Empty));
            }
        }

        private static IResult ProductSheet(string optId, MemoryStore store)
        {
            ProductOption product;
            lock (store)
            {
                product = store.FindProduct(optId);
            }

            return product == null ? Results.NotFound() : Results.File(Pdf(product.Name + ": " + product.CoverDescription), "application/pdf", optId + ".pdf");
        }

        private static IResult Page(int status, string title, string text) => Results.Content(
            "<!DOCTYPE html><html><head><title>" + WebUtility.HtmlEncode(title) + "</title></head><body><p>" + WebUtility.HtmlEncode(text) + "</p></body></html>",
            "text/html", Encoding.UTF8, status);

        // A one-page PDF with one line of text.
        private static byte[] Pdf(string line)
        {
            var text = line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var content = "BT /F1 14 Tf 56 780 Td (" + text + ") Tj ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Encoding.ASCII.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }

            var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }

            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
