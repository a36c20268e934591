// Backend routes of IDocumentApi (a member's documents by person and type, the document types, a download token for one
// document) and the document streaming service's download route of IDocumentDownloadApi (the PDF for a token), which the
// app reaches through its DocumentStreamingUrl setting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class DocumentRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/api/document/{memberNumber:long}/person/{personId:long}/documents/{typeId:int}", GetDocuments);
            app.MapGet("/api/document/documentTypes", (MemoryStore store) =>
            {
                lock (store)
                {
                    return Api.Json(store.DocumentTypes);
                }
            });
            app.MapPost("/api/document/generateDocumentDownloadToken", GenerateTokenAsync);
            app.MapPost("/Home/ApplicationAndFileName", DownloadAsync);
        }

        /// <summary>A PDF of the given number of pages, each showing the title.</summary>
        public static byte[] Pdf(string title, int pages)
        {
            // Object numbers are the list index plus one: the catalog is 1, the page tree 2 (null
            // until its kids are known), the Helvetica font 3. The catalog and every page refer to
            // these by number.
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
            var kids = new List<string>();
            // Each page adds two objects, its content stream and then the page itself: for page 1
            // the stream is object 4 and the page 5, for page 2 they are 6 and 7.
            for (int page = 1; page <= pages; page++)
            {
                // Parentheses are stripped from the title because the text sits inside a PDF
                // literal string, which a ")" would end early.
                var text = $"BT /F1 14 Tf 72 770 Td ({title.Replace("(", string.Empty).Replace(")", string.Empty)} - page {page} of {pages}) Tj ET";
                // /Length counts characters, which equal bytes because the file is encoded as
                // Latin-1, one byte per character.
                objects.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
                // objects.Count is read before this page is added, so it is the number of the
                // stream added just before (its index plus one).
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                kids.Add($"{objects.Count} 0 R");
            }

            // The page tree is filled in only now because it lists every page object number
            // gathered in kids.
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {pages} >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Each offset is taken before its object is written, so it is the byte where "N 0
                // obj" starts, which the xref table needs.
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }

            var xref = pdf.Length;
            // The xref has one entry more than there are objects: entry 0 is the free list head,
            // then one ten-digit offset per object, in object order.
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        // The signed-in member's documents for a person the membership covers; type 0 is every type.
        private static IResult GetDocuments(long memberNumber, long personId, int typeId, HttpContext context, MemoryStore store)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                var membership = store.FindMembership(account, memberNumber, null);
                // A person the membership doesn't cover gets the same 403 as a membership the
                // account doesn't hold.
                if (membership == null || !membership.PersonsCovered.Any(p => p.PersonId == personId))
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                // Results come newest first, and typeId 0 skips the type test.
                return Api.Json(store.Documents
                    .Where(d => d.MembershipNumber == memberNumber && d.PersonId == personId && (typeId == 0 || d.TypeId == typeId))
                    .OrderByDescending(d => d.ReceivedDate)
                    .ToArray());
            }
        }

        // A one-time token for a document of the signed-in member's membership, for the person it belongs to.
        private static async Task<IResult> GenerateTokenAsync(HttpContext context, MemoryStore store)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            // The body is read before the lock is taken because await is not allowed inside a lock
            // block.
            var grant = await Api.ReadJsonAsync<DocumentGrant>(context.Request);
            lock (store)
            {
                // The document must match the grant's id, membership and person together. A
                // missing body, a membership the account doesn't hold or any mismatch all give
                // 404.
                if (grant == null || store.FindMembership(account, grant.MembershipNumber, null) == null
                    || !store.Documents.Any(d => d.Id == grant.DocumentId && d.MembershipNumber == grant.MembershipNumber && d.PersonId == grant.PersonId))
                {
                    return Results.NotFound();
                }

                // The token is a new GUID as 32 hex digits, stored with its grant so the download
                // can check the same three ids. Api.Json sends it as a quoted JSON string.
                var token = Guid.NewGuid().ToString("N");
                store.DownloadTokens[token] = grant;
                return Api.Json(token);
            }
        }

        // The document's PDF, for a token issued for that document, membership and person; the token is used up.
        private static async Task<IResult> DownloadAsync(HttpContext context, MemoryStore store)
        {
            // This route reads no bearer token. Only the download token, matched against the
            // grant, admits the request.
            var request = await Api.ReadJsonAsync<DocumentDownload>(context.Request);
            lock (store)
            {
                // Remove runs before the id checks, so any request carrying a stored token uses it
                // up, even one whose ids then mismatch and get 403.
                if (request?.DownloadToken == null || !store.DownloadTokens.Remove(request.DownloadToken, out var grant)
                    || grant.DocumentId != request.Id || grant.MembershipNumber != request.MembershipNumber || grant.PersonId != request.PersonId)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                var document = store.Documents.Single(d => d.Id == grant.DocumentId);
                return Results.File(Pdf(document.Description, document.Pages), "application/pdf", document.Description + ".pdf");
            }
        }
    }
}
