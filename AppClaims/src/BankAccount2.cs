using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Bank Details.
    /// </summary>
    public sealed class BankAccount2
    {
        /// <summary>
        /// Gets or sets bsb.
        /// BSB Code.
        /// </summary>
        [JsonProperty("bsb")]
        public string Bsb { get; set; }

        /// <summary>
        /// Gets or sets name.
        /// Name of the account.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets address.
        /// Address of the account.
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; }
    }
}
