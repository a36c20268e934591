using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Used to hold information about a bank account.
    /// </summary>
    public sealed class BankAccount3
    {
        /// <summary>
        /// Gets or sets the BSB of the bank account held by the authenticated
        /// user.
        /// </summary>
        [JsonProperty(PropertyName = "bsbNumber")]
        public string Bsb { get; set; }

        /// <summary>
        /// Gets or sets the name on the bank account held by the authenticated
        /// user.
        /// </summary>
        [JsonProperty(PropertyName = "accountName")]
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the account number of the bank account held by the
        /// authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "accountNumber")]
        public string AccountNumber { get; set; }
    }
}
