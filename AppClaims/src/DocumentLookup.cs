namespace App.Claims
{
    /// <summary>
    /// Model for download request.
    /// </summary>
    internal sealed class DocumentLookup
    {
        /// <summary>
        /// Gets or sets the DocumentId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("docId")]
        public long DocumentId
        {
            // Serialized by Newtonsoft as "docId", while the Refit download request sends the same
            // value under the alias "docId" with the membership field named differently.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the MembershipNumber.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("membershipNumber")]
        public long MembershipNumber
        {
            // The JSON name here is "membershipNumber", whereas the download request aliases its
            // membership field as "membershipID", so the two models are not interchangeable on the
            // wire.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PersonId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("personId")]
        public long PersonId
        {
            get;
            set;
        }
    }
}
