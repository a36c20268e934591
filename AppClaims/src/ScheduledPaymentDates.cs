using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Holds the dates returned when a payment date is rescheduled. The catch-up date is nullable
    /// because a catch-up payment may not be needed, while the new scheduled date always is
    /// present.
    /// </summary>
    public sealed class ScheduledPaymentDates
    {
        private DateTime newScheduledPaymentDate;
        private DateTime? catchupPaymentDate;

        /// <summary>
        /// Gets or sets new scheduled payment date.
        /// </summary>
        [JsonProperty(PropertyName = "newScheduledPaymentDate")]
        public DateTime NewScheduledPaymentDate { get => newScheduledPaymentDate; set => newScheduledPaymentDate = value; }

        /// <summary>
        /// Gets or sets catchup payment date.
        /// </summary>
        [JsonProperty(PropertyName = "catchupPaymentDate")]
        public DateTime? CatchupPaymentDate { get => catchupPaymentDate; set => catchupPaymentDate = value; }
    }
}
