// Members' documents (tax statements, rate and review letters, other letters) with their page counts, the document
// types, and the one-time download tokens the backend hands out.
using System;
using System.Collections.Generic;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed partial class MemoryStore
    {
        public List<MemberDocument> Documents { get; } = new List<MemberDocument>
        {
            DocumentOf(700101, 910001, 1, "Tax statement", "Private health insurance statement", DateTime.UtcNow.Year - 1, 2),
            DocumentOf(700101, 910002, 2, "Rate and review", "Your premium from 1 April", DateTime.UtcNow.Year, 1),
            DocumentOf(700101, 910003, 0, "Other communications", "Welcome to your cover", DateTime.UtcNow.Year, 3),
            DocumentOf(700102, 910004, 1, "Tax statement", "Private health insurance statement", DateTime.UtcNow.Year - 1, 2),
        };

        public List<DocumentTypeCode> DocumentTypes { get; } = new List<DocumentTypeCode>
        {
            new DocumentTypeCode { Id = 1, Code = "TAX", ShortDescription = "Tax statements" },
            new DocumentTypeCode { Id = 2, Code = "RATE", ShortDescription = "Rate and review" },
            new DocumentTypeCode { Id = 3, Code = "OTHER", ShortDescription = "Other communications" },
        };

        // Token -> the document, membership and person it was issued for.
        public Dictionary<string, DocumentGrant> DownloadTokens { get; } = new Dictionary<string, DocumentGrant>();

        private static MemberDocument DocumentOf(long personId, long id, long typeId, string type, string description, int year, int pages) =>
            new MemberDocument
            {
                MembershipNumber = TestMembershipNumber, PersonId = personId, Id = id, StatementId = id + 5000, TypeId = typeId, TypeDescription = type,
                Description = description, FinancialYear = year, ReceivedDate = new DateTime(year, 7, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(id % 100),
                FileSize = (pages * 24) + " KB", SuffixNo = 1, Pages = pages,
            };
    }
}
