namespace App.Claims
{
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// The details of the scheduled payment to create.
    /// </summary>
    public sealed class DirectDebitPayment
    {
        /// <summary>
        /// Gets or sets the membership ID to schedule the payment against.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long MembershipId { get; set; }

        /// <summary>
        /// Gets or sets the amount to pay.
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Gets or sets the date that the amount is to be paid.
        /// </summary>
        [JsonProperty(PropertyName = "paymentDate")]
        public DateTime PaymentDate { get; set; }

        /// <summary>
        /// Gets or sets the bank account details.
        /// </summary>
        [JsonProperty(PropertyName = "bankAccountDetails")]
        public BankAccountDetails BankAccount { get; set; }

        /// <summary>
        /// Gets or sets the Organisation Id. Required for scheduled Direct Debit Payment.
        /// </summary>
        [JsonProperty(PropertyName = "organisationId")]
        public int? OrganisationId { get; set; }

        /// <summary>
        /// Gets or sets the Person PaymentCard Id. Required for scheduled Credit Card Payment.
        /// </summary>
        [JsonProperty(PropertyName = "personPaymentCardId")]
        public int? PaymentCardId { get; set; }
    }
}
