namespace App.Claims
{
    using Refit;

    /// <summary>
    /// Download Document Request.
    /// </summary>
    internal sealed class DownloadRequest
    {
        /// <summary>
        /// Gets or sets the document id.
        /// </summary>
        [AliasAs("docId")]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the membership number.
        /// </summary>
        [AliasAs("membershipID")]
        public long MembershipNumber { get; set; }

        /// <summary>
        /// Gets or sets the person id.
        /// </summary>
        [AliasAs("personId")]
        public long PersonId { get; set; }

        /// <summary>
        /// Gets or sets the download token.
        /// </summary>
        [AliasAs("token")]
        public string DownloadToken { get; set; }
    }
}
