/*
 * Holds the JSON body for a scheduled payment plan: membership, bank account, frequency, start
 * date, and optional organisation and card ids. Property names and JSON keys differ in three
 * places, so searching by property name will not find the key used in the JSON.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ScheduledPaymentRequest
    {
        private long membershipId;
        private BankAccountDetails bankAccount;
        /// <summary>
        /// Non-nullable and without a converter, so an unset frequency is sent as the enum's
        /// default value.
        /// </summary>
        private PaymentFrequencyType paymentFrequency;
        private DateTime scheduledStartDate;
        private int? organisationId;
        private int? paymentCardId;
        [JsonProperty(PropertyName = "membershipId")]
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
        [JsonProperty(PropertyName = "bankAccountDetails")]
        public BankAccountDetails BankAccount
        {
            get
            {
                return this.bankAccount;
            }
            set
            {
                this.bankAccount = value;
            }
        }
        [JsonProperty(PropertyName = "paymentFrequency")]
        public PaymentFrequencyType PaymentFrequency
        {
            get
            {
                return this.paymentFrequency;
            }
            set
            {
                this.paymentFrequency = value;
            }
        }
        /// <summary>
        /// The key is scheduleStartDate, which differs from the property name. If the date is never
        /// set, it is written as DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "scheduleStartDate")]
        public DateTime ScheduledStartDate
        {
            get
            {
                return this.scheduledStartDate;
            }
            set
            {
                this.scheduledStartDate = value;
            }
        }
        [JsonProperty(PropertyName = "organisationId")]
        public int? OrganisationId
        {
            get
            {
                return this.organisationId;
            }
            set
            {
                this.organisationId = value;
            }
        }
        /// <summary>
        /// Uses the same personPaymentCardId key as PaymentRequest.
        /// </summary>
        [JsonProperty(PropertyName = "personPaymentCardId")]
        public int? PaymentCardId
        {
            get
            {
                return this.paymentCardId;
            }
            set
            {
                this.paymentCardId = value;
            }
        }
    }
}
