/*
 * Describes one payment and serves as the entity of PaymentDetailsResponse: dates, an amount, the
 * payment type and method, and the payment source. Newtonsoft.Json fills each property from the
 * camel-case key of the same name. Bank account, credit card and PayPal data sit in three separate
 * properties. Nothing here ties them to PaymentMethod, so any, all or none of them may be set.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public class PaymentDetails2
    {
        private DateTime? newDatePaidTo;
        private DateTime? paymentDate;
        private DateTime? requestedDate;
        /// <summary>
        /// The dates and the amount are nullable, so a key that is missing or null in the JSON
        /// stays null instead of taking a default.
        /// </summary>
        private decimal? amount;
        private ProcessDirectDebitPaymentTypes paymentType;
        private PaymentOptionMethod paymentMethod;
        private BankAccountDetails bankAccount;
        private CreditCardDetails creditCard;
        private PayPalAccount payPal;
        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo
        {
            get
            {
                return this.newDatePaidTo;
            }
            set
            {
                this.newDatePaidTo = value;
            }
        }
        [JsonProperty("paymentDate")]
        public DateTime? PaymentDate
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
        [JsonProperty("requestedDate")]
        public DateTime? RequestedDate
        {
            get
            {
                return this.requestedDate;
            }
            set
            {
                this.requestedDate = value;
            }
        }
        [JsonProperty("amount")]
        public decimal? Amount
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
        /// <summary>
        /// PaymentType and PaymentMethod are not nullable, so a payload that omits them leaves each
        /// at its type's default value.
        /// </summary>
        [JsonProperty("paymentType")]
        public ProcessDirectDebitPaymentTypes PaymentType
        {
            get
            {
                return this.paymentType;
            }
            set
            {
                this.paymentType = value;
            }
        }
        [JsonProperty("paymentMethod")]
        public PaymentOptionMethod PaymentMethod
        {
            get
            {
                return this.paymentMethod;
            }
            set
            {
                this.paymentMethod = value;
            }
        }
        [JsonProperty("bankAccount")]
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
        /// <summary>
        /// Typed as CreditCardDetails, which is a different type from the CreditCardDetails2 class
        /// in this namespace.
        /// </summary>
        [JsonProperty("creditCard")]
        public CreditCardDetails CreditCard
        {
            get
            {
                return this.creditCard;
            }
            set
            {
                this.creditCard = value;
            }
        }
        [JsonProperty("payPal")]
        public PayPalAccount PayPal
        {
            get
            {
                return this.payPal;
            }
            set
            {
                this.payPal = value;
            }
        }
    }
}
