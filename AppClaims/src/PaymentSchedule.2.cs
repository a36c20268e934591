using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents a direct debit box.
    /// </summary>
    internal sealed class PaymentSchedule
    {
        private DateTime currentDatePaidTo;
        private int daysToScheduledPayment;
        private DateTime scheduledPaymentDueDate;
        private string scheduledPaymentFrequency;
        /// <summary>
        /// A double, unlike the decimal amounts elsewhere, so the value may carry binary rounding
        /// when shown or summed.
        /// </summary>
        private double oneOffPaymentAmount;
        private DateTime oneOffPaymentDate;

        /// <summary>
        /// Gets or sets the currentDatePaidTo.
        /// </summary>
        [JsonProperty("currentDatePaidTo")]
        public DateTime CurrentDatePaidTo { get => currentDatePaidTo; set => currentDatePaidTo = value; }

        /// <summary>
        /// Gets or sets the daysToScheduledPayment.
        /// </summary>
        [JsonProperty("daysToScheduledPayment")]
        public int DaysToScheduledPayment { get => daysToScheduledPayment; set => daysToScheduledPayment = value; }

        /// <summary>
        /// Gets or sets the scheduledPaymentDueDate.
        /// </summary>
        [JsonProperty("scheduledPaymentDueDate")]
        public DateTime ScheduledPaymentDueDate { get => scheduledPaymentDueDate; set => scheduledPaymentDueDate = value; }

        /// <summary>
        /// Gets or sets the scheduledPaymentFrequency.
        /// </summary>
        [JsonProperty("scheduledPaymentFrequency")]
        public string ScheduledPaymentFrequency { get => scheduledPaymentFrequency; set => scheduledPaymentFrequency = value; }

        /// <summary>
        /// Gets or sets the oneOffPaymentAmount.
        /// </summary>
        [JsonProperty("oneOffPaymentAmount")]
        public double OneOffPaymentAmount { get => oneOffPaymentAmount; set => oneOffPaymentAmount = value; }

        /// <summary>
        /// Gets or sets the oneOffPaymentDate.
        /// </summary>
        [JsonProperty("oneOffPaymentDate")]
        public DateTime OneOffPaymentDate { get => oneOffPaymentDate; set => oneOffPaymentDate = value; }
    }
}
