namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
    using global::Newtonsoft.Json;

    /// <summary>
    /// DocumentListResponse for deserialisation only
    /// </summary>
    public sealed class StatementDocument
    {
        /// <summary>
        /// Statement description
        /// </summary>
        [JsonProperty("documentStatementDescriptionField")]
        public string DocumentStatementDescription { get; set; }

        /// <summary>
        /// Document type description
        /// </summary>
        [JsonProperty("documentTypeDescriptionField")]
        public string DocumentTypeDescription { get; set; }

        /// <summary>
        /// Document type
        /// </summary>
        [JsonProperty("documentTypeId")]
        [JsonConverter(typeof(DocumentTypeConverter))]
        public DocumentType? Type { get; set; }

        /// <summary>
        /// Document sizing label
        /// </summary>
        [JsonProperty("fileSizeField")]
        public string FileSize { get; set; }

        /// <summary>
        /// Financial year
        /// </summary>
        [JsonProperty("financialYearField")]
        public int FinancialYear { get; set; }

        /// <summary>
        /// Gets or sets the document id
        /// </summary>
        [JsonProperty("idField")]
        public long? Id { get; set; }

        /// <summary>
        /// Recieved date
        /// </summary>
        [JsonProperty("receivedDateField")]
        public DateTime? ReceivedDate { get; set; }

        /// <summary>
        /// Gets or sets the statement
        /// </summary>
        [JsonProperty("statementIdField")]
        public long StatementId { get; set; }

        /// <summary>
        /// Gets or sets the suffix number
        /// </summary>
        [JsonProperty("suffixNoField")]
        public int SuffixNo { get; set; }
    }
}
