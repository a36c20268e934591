/*
 * Carries the details of one payment as JSON: its dates, amount, type and method, plus bank
 * account, credit card or PayPal details.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentDetails4
    {
        /// <summary>
        /// The dates and the amount are nullable, so a value missing from the JSON stays null
        /// instead of becoming a default date or zero.
        /// </summary>
        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo { get; set; }

        [JsonProperty("paymentDate")]
        public DateTime? PaymentDate { get; set; }

        [JsonProperty("requestedDate")]
        public DateTime? RequestedDate { get; set; }

        [JsonProperty("amount")]
        public decimal? Amount { get; set; }

        /// <summary>
        /// The two enums are not nullable, so a missing value leaves each one at its default
        /// member.
        /// </summary>
        [JsonProperty("paymentType")]
        public ProcessDirectDebitPaymentTypes PaymentType { get; set; }

        [JsonProperty("paymentMethod")]
        public PaymentOptionMethod PaymentMethod { get; set; }

        [JsonProperty("bankAccount")]
        public BankAccountDetails BankAccount { get; set; }

        [JsonProperty("creditCard")]
        public CreditCard CreditCard { get; set; }

        [JsonProperty("payPal")]
        public PayPalAccount PayPal { get; set; }
    }
}
