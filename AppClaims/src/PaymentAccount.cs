using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Payment account details.
    /// </summary>
    public sealed class PaymentAccount
    {
        /// <summary>
        ///  accountType
        /// </summary>
        [JsonProperty("accountType")]
        public string AccountType { get; set; }

        /// <summary>
        /// financialAccountType
        /// </summary>
        [JsonProperty("financialAccountType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public FinancialAccountType? FinancialAccountType { get; set; }

        /// <summary>
        ///  cardType
        /// </summary>
        [JsonProperty("cardType")]
        public string CardType { get; set; }

        /// <summary>
        ///  bsb
        /// </summary>
        [JsonProperty("bsb")]
        public string Bsb { get; set; }

        /// <summary>
        ///  accountName
        /// </summary>
        [JsonProperty("accountName")]
        public string AccountName { get; set; }

        /// <summary>
        ///  accountNumber
        /// </summary>
        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// Expiry Month
        /// </summary>
        [JsonProperty("expiryMonth")]
        public int ExpiryMonth { get; set; }

        /// <summary>
        /// Expiry Year
        /// </summary>
        [JsonProperty("expiryYear")]
        public int ExpiryYear { get; set; }

        /// <summary>
        ///  institute
        /// </summary>
        [JsonProperty("institute")]
        public BankAccount2 Institute { get; set; }

        /// <summary>
        ///  scheduleProcessDate
        /// </summary>
        [JsonProperty("scheduleProcessDate")]
        public DateTime ScheduleProcessDate { get; set; }

        /// <summary>
        ///  maskedCreditCardNumber
        /// </summary>
        [JsonProperty("maskedCreditCardNumber")]
        public string MaskedCreditCardNumber { get; set; }

        /// <summary>
        /// tokenisationRefId
        /// </summary>
        [JsonProperty("tokenisationRefId")]
        public string TokenisationRefId { get; set; }

        /// <summary>
        /// Gets or sets tokenisationLogs.
        /// </summary>
        [JsonProperty("tokenisationLog")]
        public CardTokenisation TokenisationLog { get; set; }

        /// <summary>
        ///  oneOffPayment
        /// </summary>
        [JsonProperty("oneOffPayment")]
        public bool OneOffPayment { get; set; }

        /// <summary>
        ///  authority Provides
        /// </summary>
        [JsonProperty("authorityProvided")]
        public bool AuthorityProvided { get; set; }

        /// <summary>
        /// Email Account
        /// </summary>
        [JsonProperty("accountEmail")]
        public string AccountEmail { get; set; }
    }
}
