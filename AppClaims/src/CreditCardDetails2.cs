/*
 * Carries a card payment's contributor, membership, amount and card data as a JSON object.
 * Newtonsoft.Json maps each property to the camel-case key of the same name. The properties are
 * plain field-backed accessors with no validation, so any value set in code or read from JSON is
 * kept unchanged.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Internal, so only this assembly can construct or read these objects directly. The class
    /// holds a masked card number and a token, and has no field for a full card number.
    /// </summary>
    internal sealed class CreditCardDetails2
    {
        private long contributorId;
        private long membershipId;
        private decimal amount;
        private string maskedCardNumber;
        private string cardHolderName;
        private string token;
        private int expiryMonth;
        private int expiryYear;
        [JsonProperty("contributorId")]
        public long ContributorId
        {
            get
            {
                return this.contributorId;
            }
            set
            {
                this.contributorId = value;
            }
        }
        [JsonProperty("membershipId")]
        public long MembershipId
        {
            get
            {
                return this.membershipId;
            }
            set
            {
                this.membershipId = value;
            }
        }
        /// <summary>
        /// A non-nullable decimal, so a payload without an amount key deserializes to zero rather
        /// than null.
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }
        [JsonProperty("maskedCardNumber")]
        public string MaskedCardNumber
        {
            get
            {
                return this.maskedCardNumber;
            }
            set
            {
                this.maskedCardNumber = value;
            }
        }
        [JsonProperty("cardHolderName")]
        public string CardHolderName
        {
            get
            {
                return this.cardHolderName;
            }
            set
            {
                this.cardHolderName = value;
            }
        }
        [JsonProperty("token")]
        public string Token
        {
            get
            {
                return this.token;
            }
            set
            {
                this.token = value;
            }
        }
        /// <summary>
        /// Expiry month and year are plain ints with no range check, so a month value of 13 is
        /// accepted unchanged.
        /// </summary>
        [JsonProperty("expiryMonth")]
        public int ExpiryMonth
        {
            get
            {
                return this.expiryMonth;
            }
            set
            {
                this.expiryMonth = value;
            }
        }
        [JsonProperty("expiryYear")]
        public int ExpiryYear
        {
            get
            {
                return this.expiryYear;
            }
            set
            {
                this.expiryYear = value;
            }
        }
    }
}
