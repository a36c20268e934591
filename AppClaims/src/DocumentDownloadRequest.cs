namespace App.Claims
{
    using Refit;

    /// <summary>
    /// File download request.
    /// </summary>
    internal sealed class DocumentDownloadRequest
    {
        /// <summary>
        /// Gets or sets the unique identifier of the file.
        /// </summary>
        [AliasAs("docId")]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the membership number associated with the document.
        /// </summary>
        [AliasAs("membershipID")]
        public long MembershipNumber { get; set; }

        /// <summary>
        /// Gets or sets the person identifier.
        /// </summary>
        [AliasAs("personId")]
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets the download token of the file.
        /// </summary>
        [AliasAs("token")]
        public string DownloadToken { get; set; }
    }
}
