// The server's home and cover data: the notices each membership's home screen shows, the single sign-on tokens
// handed to the app for the member website, and where each product's sheet is served.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed class SsoGrant
    {
        public Guid Oid { get; set; }

        public long MembershipNumber { get; set; }

        public int Suffix { get; set; }

        public DateTimeOffset Expires { get; set; }
    }

    public sealed partial class MemoryStore
    {
        public static readonly TimeSpan SsoTokenLifetime = TimeSpan.FromMinutes(5);

        public Dictionary<long, List<MembershipNotice>> Notices { get; } = new Dictionary<long, List<MembershipNotice>>
        {
            [TestMembershipNumber] = new List<MembershipNotice>
            {
                new MembershipNotice
                {
                    Id = new Guid("3f0c2a8e-51d7-4b8a-9a61-0d2f7c4e9b01"),
                    Title = "Your tax statement is ready",
                    Message = "Your private health insurance statement for last financial year is in your inbox.",
                    ShowInfoIcon = true,
                    StartDate = DateTime.UtcNow.Date.AddDays(-14),
                },
                new MembershipNotice
                {
                    Id = new Guid("9a4e7b12-6c3d-4f85-b2a0-7e1d5c3f8a22"),
                    Title = "Scheduled maintenance",
                    Message = "Online services were unavailable for a short time.",
                    ShowInfoIcon = true,
                    StartDate = DateTime.UtcNow.Date.AddDays(-10),
                    EndDate = DateTime.UtcNow.Date.AddDays(-3),
                },
            },
        };

        // Single sign-on tokens for the member website, by token: one use each, within their lifetime.
        public Dictionary<string, SsoGrant> SsoTokens { get; } = new Dictionary<string, SsoGrant>();

        // Each product's sheet (productSheetPDF in the snapshot) is served by this server once its address is known.
        public void PublishProductSheets(string baseUrl)
        {
            foreach (var product in Memberships.Values.Select(m => m.Cover?.ProductDetailsForCover)
                         .SelectMany(p => new[] { p?.HospitalProduct, p?.AncillaryProduct }).Where(p => p?.OptId != null))
            {
                product.UrlToPdf = baseUrl + "/products/" + product.OptId + "/sheet.pdf";
            }
        }

        public ProductOption FindProduct(string optId) => Memberships.Values.Select(m => m.Cover?.ProductDetailsForCover)
            .SelectMany(p => new[] { p?.HospitalProduct, p?.AncillaryProduct }).FirstOrDefault(p => p?.OptId == optId);
    }
}
