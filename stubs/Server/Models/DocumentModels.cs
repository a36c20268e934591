// JSON shapes of the app's document models: StatementDocument (a member's inbox documents), ReferenceCode (document
// types) and the download requests DocumentLookup and DocumentDownloadRequest, by their JSON names.
using System;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class MemberDocument
    {
        [JsonIgnore]
        public long MembershipNumber { get; set; }

        [JsonIgnore]
        public long PersonId { get; set; }

        [JsonIgnore]
        public int Pages { get; set; }

        [JsonProperty("idField")]
        public long Id { get; set; }

        [JsonProperty("statementIdField")]
        public long StatementId { get; set; }

        // 1 tax statement, 2 rate and review, 0 other.
        [JsonProperty("documentTypeId")]
        public long TypeId { get; set; }

        [JsonProperty("documentTypeDescriptionField")]
        public string TypeDescription { get; set; }

        [JsonProperty("documentStatementDescriptionField")]
        public string Description { get; set; }

        [JsonProperty("financialYearField")]
        public int FinancialYear { get; set; }

        [JsonProperty("receivedDateField")]
        public DateTime ReceivedDate { get; set; }

        [JsonProperty("fileSizeField")]
        public string FileSize { get; set; }

        [JsonProperty("suffixNoField")]
        public int SuffixNo { get; set; }
    }

    public sealed class DocumentTypeCode
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("shortDescription")]
        public string ShortDescription { get; set; }

        [JsonProperty("longDescription")]
        public string LongDescription { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive { get; set; } = true;

        [JsonProperty("isExternallyAvailable")]
        public bool IsExternallyAvailable { get; set; } = true;
    }

    // The token request; the download request (sent with the app's default property names) reuses DocumentId under Id.
    public sealed class DocumentGrant
    {
        [JsonProperty("docId")]
        public long DocumentId { get; set; }

        [JsonProperty("membershipNumber")]
        public long MembershipNumber { get; set; }

        [JsonProperty("personId")]
        public long PersonId { get; set; }
    }

    public sealed class DocumentDownload
    {
        public long Id { get; set; }

        public long MembershipNumber { get; set; }

        public long PersonId { get; set; }

        public string DownloadToken { get; set; }
    }
}
