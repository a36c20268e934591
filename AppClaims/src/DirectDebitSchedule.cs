/*
 * Describes a recurring direct debit schedule for a membership as JSON: the bank account, how
 * often to pay and when to start, with optional organisation and payment card ids.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class DirectDebitSchedule
    {
        [JsonProperty(PropertyName = "membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty(PropertyName = "bankAccountDetails")]
        public BankAccountDetails BankAccount { get; set; }

        [JsonProperty(PropertyName = "paymentFrequency")]
        public PaymentFrequencyType PaymentFrequency { get; set; }

        /// <summary>
        /// The JSON key is scheduleStartDate, not the property name, so renaming the property does
        /// not change the wire format.
        /// </summary>
        [JsonProperty(PropertyName = "scheduleStartDate")]
        public DateTime ScheduledStartDate { get; set; }

        [JsonProperty(PropertyName = "organisationId")]
        public int? OrganisationId { get; set; }

        [JsonProperty(PropertyName = "personPaymentCardId")]
        public int? PaymentCardId { get; set; }
    }
}
