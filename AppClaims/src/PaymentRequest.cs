/*
 * Holds the JSON body for a payment against a membership: an amount, a date, a bank account, and
 * optional organisation and payment card ids. Newtonsoft.Json serializes it under explicitly named
 * keys.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentRequest
    {
        private long membershipId;
        /// <summary>
        /// MembershipId, Amount and PaymentDate are not nullable, so if they are never set they are
        /// written as zero or DateTime.MinValue.
        /// </summary>
        private decimal amount;
        private DateTime paymentDate;
        private BankAccountDetails bankAccount;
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
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }
        [JsonProperty(PropertyName = "paymentDate")]
        public DateTime PaymentDate
        {
            get
            {
                return this.paymentDate;
            }
            set
            {
                this.paymentDate = value;
            }
        }
        /// <summary>
        /// Serialized as bankAccountDetails, not bankAccount. This matches ScheduledPaymentRequest
        /// and differs from PaymentDetails2.
        /// </summary>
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
        /// Serialized under personPaymentCardId, a key that differs from the property name.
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
