using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents bank account details.
    /// </summary>
    public sealed class BankAccount2
    {
        /// <summary>
        /// Gets or sets the BSB code.
        /// </summary>
        [JsonProperty("bsb")]
        public string Bsb { get; set; } = null!;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } = null!;

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; } = null!;
    }
}
