namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Contains different email addresses that the member has.
    /// </summary>
    public sealed class EmailAddressSet
    {
        /// <summary>
        /// Either slot may be null, for instance when the JSON omits that key; nothing here creates
        /// a default EmailDetails.
        /// </summary>
        private EmailDetails primary;
        /// <summary>
        /// Both slots are held independently, so the alternate may be set while the primary is
        /// null.
        /// </summary>
        private EmailDetails alternate;

        /// <summary>
        /// Gets or sets the primary email address of the member.
        /// </summary>
        [JsonProperty("primary")]
        public EmailDetails Primary
        {
            get
            {
                return this.primary;
            }

            set
            {
                this.primary = value;
            }
        }

        /// <summary>
        /// Gets or sets the alternate email address of the member.
        /// </summary>
        [JsonProperty("alternate")]
        public EmailDetails Alternate
        {
            get
            {
                return this.alternate;
            }

            set
            {
                this.alternate = value;
            }
        }
    }
}
