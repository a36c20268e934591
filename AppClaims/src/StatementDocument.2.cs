namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
    using Newtonsoft.Json;

    /// <summary>
    /// Statement document model.
    /// </summary>
    public sealed class StatementDocument
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [JsonProperty("idField")]
        public long? Id { get; set; }

        /// <summary>
        /// Gets or sets the type of the document.
        /// </summary>
        [JsonProperty("documentTypeId")]
        [JsonConverter(typeof(DocumentTypeConverter))]
        public DocumentType? Type { get; set; }

        /// <summary>
        /// Gets or sets the statement description.
        /// </summary>
        [JsonProperty("documentStatementDescriptionField")]
        public string DocumentStatementDescription { get; set; }

        /// <summary>
        /// Gets or sets the file size.
        /// </summary>
        [JsonProperty("fileSizeField")]
        public string FileSize { get; set; }

        /// <summary>
        /// The financial year.
        /// </summary>
        [JsonProperty("financialYearField")]
        public int FinancialYear { get; set; }

        /// <summary>
        /// Gets or sets the document received date.
        /// </summary>
        [JsonProperty("receivedDateField")]
        public DateTime? ReceivedDate { get; set; }

        /// <summary>
        /// Gets or sets the statement id.
        /// </summary>
        [JsonProperty("statementIdField")]
        public long StatementId { get; set; }

        /// <summary>
        /// Gets or sets the suffix number.
        /// </summary>
        [JsonProperty("suffixNoField")]
        public int SuffixNo { get; set; }

        /// <summary>
        /// Gets or sets the type description.
        /// </summary>
        [JsonProperty("documentTypeDescriptionField")]
        public string DocumentTypeDescription { get; set; }
    }
}
