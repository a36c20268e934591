/*
 * Holds a new scheduled payment date, which is DateTime.MinValue if its key is absent, and a
 * nullable catch-up date.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentDateChange
    {
        [JsonProperty(PropertyName = "newScheduledPaymentDate")]
        public DateTime NewScheduledPaymentDate { get; set; }

        [JsonProperty(PropertyName = "catchupPaymentDate")]
        public DateTime? CatchupPaymentDate { get; set; }
    }
}
