/*
 * Carries one payment account as exchanged in JSON. It has fields for bank-style details (BSB,
 * account name and number) and for card details (card type, expiry, masked number and tokenisation
 * reference). It defines no equality members, so instances compare by reference.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentAccount
    {
        [JsonProperty("accountType")]
        public string AccountType { get; set; }

        /// <summary>
        /// Nullable, so the model can hold no financial account type at all rather than being
        /// forced to an enum member.
        /// </summary>
        [JsonProperty("financialAccountType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public FinancialAccountType? FinancialAccountType { get; set; }

        [JsonProperty("cardType")]
        public string CardType { get; set; }

        [JsonProperty("bsb")]
        public string Bsb { get; set; }

        [JsonProperty("accountName")]
        public string AccountName { get; set; }

        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

        /// <summary>
        /// Plain ints, so when the JSON omits the expiry fields they keep their default of 0.
        /// </summary>
        [JsonProperty("expiryMonth")]
        public int ExpiryMonth { get; set; }

        [JsonProperty("expiryYear")]
        public int ExpiryYear { get; set; }

        [JsonProperty("institute")]
        public BankAccount2 Institute { get; set; }

        /// <summary>
        /// Non-nullable, so a missing value leaves DateTime.MinValue rather than null.
        /// </summary>
        [JsonProperty("scheduleProcessDate")]
        public DateTime ScheduleProcessDate { get; set; }

        [JsonProperty("maskedCreditCardNumber")]
        public string MaskedCreditCardNumber { get; set; }

        [JsonProperty("tokenisationRefId")]
        public string TokenisationRefId { get; set; }

        [JsonProperty("tokenisationLog")]
        public TokenisationRecord TokenisationLog { get; set; }

        [JsonProperty("oneOffPayment")]
        public bool OneOffPayment { get; set; }

        [JsonProperty("authorityProvided")]
        public bool AuthorityProvided { get; set; }

        [JsonProperty("accountEmail")]
        public string AccountEmail { get; set; }
    }
}
