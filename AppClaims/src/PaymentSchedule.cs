using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The payment schedule.
    /// </summary>
    internal sealed class PaymentSchedule
    {
        /// <summary>
        /// Gets or sets the current date paid to.
        /// </summary>
        [JsonProperty("currentDatePaidTo")]
        public DateTime CurrentDatePaidTo { get; set; }

        /// <summary>
        /// Gets or sets the days to scheduled payment.
        /// </summary>
        [JsonProperty("daysToScheduledPayment")]
        public int DaysToScheduledPayment { get; set; }

        /// <summary>
        /// Gets or sets the scheduled payment due date.
        /// </summary>
        [JsonProperty("scheduledPaymentDueDate")]
        public DateTime ScheduledPaymentDueDate { get; set; }

        /// <summary>
        /// Gets or sets the scheduled payment frequency.
        /// </summary>
        [JsonProperty("scheduledPaymentFrequency")]
        public string ScheduledPaymentFrequency { get; set; }

        /// <summary>
        /// Gets or sets the one off payment amount.
        /// </summary>
        [JsonProperty("oneOffPaymentAmount")]
        public double OneOffPaymentAmount { get; set; }

        /// <summary>
        /// Gets or sets the one off payment date.
        /// </summary>
        [JsonProperty("oneOffPaymentDate")]
        public DateTime OneOffPaymentDate { get; set; }
    }
}
