/*
 * Pairs a payment's receipt status with its new paid-to date, which stays null when the JSON
 * leaves it out.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentStatusEntity
    {
        [JsonProperty(PropertyName = "status")]
        public ReceiptStatus2 PaymentStatus { get; set; }

        [JsonProperty(PropertyName = "newDatePaidTo")]
        public DateTime? NewDatePaidTo { get; set; }
    }
}
