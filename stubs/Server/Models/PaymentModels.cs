// JSON shapes of the app's payment models (IPaymentApi's requests and answers), by their JSON names.
// Enums the app reads through its string converters are written as names; the others as numbers, as Newtonsoft
// writes the app's own requests.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Stubs.Server.Models
{
    public enum PaymentOption
    {
        Unknown = 0,
        DirectDebit = 1,
        AgentBranch = 2,
        Pds = 3,
    }

    public enum PaymentFrequency
    {
        Unknown,
        Weekly,
        Fortnightly,
        Monthly,
        Quarterly,
        Semiannually,
        Annually,
        Individual,
    }

    public enum PaymentMethodType
    {
        Cheque = 0,
        BankAccount = 1,
        PaymentCard = 2,
        AdjustmentBalance = 3,
        PayPal = 4,
        Unknown = 5,
    }

    public enum PaymentMethodKind
    {
        DirectDebit = 0,
        SinglePayment = 1,
        Refund = 2,
        Unknown = 3,
    }

    public enum CardBrand
    {
        Amex,
        VisaCard,
        BankCard,
        DinersClub,
        MasterCard,
        Unknown,
    }

    // PaymentDetails3: GET .../CurrentPaymentDetails.
    public sealed class CurrentPaymentDetails
    {
        [JsonProperty("premiumAmount")]
        public decimal PremiumAmount { get; set; }

        [JsonProperty("paymentFrequency")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentFrequency? PaymentFrequency { get; set; }

        [JsonProperty("paymentOption")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentOption? PaymentOption { get; set; }

        [JsonProperty("nextPaymentDueDate")]
        public DateTime? NextPaymentDueDate { get; set; }

        [JsonProperty("datePaidTo")]
        public DateTime? DatePaidTo { get; set; }

        [JsonProperty("directDebitDetails")]
        public PaymentMethods DirectDebitDetails { get; set; }

        [JsonProperty("directDebitDate")]
        public DateTime DirectDebitDate { get; set; }
    }

    // PaymentDetails (the methods of a direct debit or a payment).
    public sealed class PaymentMethods
    {
        [JsonProperty("bankAccount")]
        public BankAccountInfo BankAccount { get; set; }

        [JsonProperty("creditCard")]
        public CardInfo CreditCard { get; set; }

        [JsonProperty("payPal")]
        public object PayPal { get; set; }
    }

    // BankAccountDetails.
    public sealed class BankAccountInfo
    {
        [JsonProperty("financialInstitutionName")]
        public string FinancialInstitutionName { get; set; }

        [JsonProperty("branchName")]
        public string BranchName { get; set; }

        [JsonProperty("bsbNumber")]
        public string BsbNumber { get; set; }

        [JsonProperty("accountName")]
        public string AccountName { get; set; }

        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

        [JsonProperty("escalation")]
        public bool Escalation { get; set; }
    }

    // CreditCard.
    public sealed class CardInfo
    {
        [JsonProperty("personPaymentCardId")]
        public int? PaymentCardId { get; set; }

        [JsonProperty("isCardAssociatedWithPerson")]
        public bool IsCardAssociatedWithPerson { get; set; }

        [JsonProperty("cardType")]
        public CardBrand CardType { get; set; }

        [JsonProperty("cardHolderName")]
        public string CardHolderName { get; set; }

        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("cardNumberMasked")]
        public string CardNumberMasked { get; set; }

        [JsonProperty("tokenisationRefGuidId")]
        public string TokenisationRefGuidId { get; set; }

        [JsonProperty("cardExpiryDate")]
        public DateTime? CardExpiryDate { get; set; }
    }

    // PaymentDetails2 (GET .../CurrentDirectDebitDetails/) and StatusResponse (a pending single payment).
    public sealed class ScheduledPayment
    {
        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo { get; set; }

        [JsonProperty("paymentDate")]
        public DateTime? PaymentDate { get; set; }

        [JsonProperty("requestedDate")]
        public DateTime? RequestedDate { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("paymentType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentMethodType? PaymentType { get; set; }

        [JsonProperty("paymentMethod")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentMethodKind? PaymentMethod { get; set; }

        [JsonProperty("bankAccount")]
        public BankAccountInfo BankAccount { get; set; }

        [JsonProperty("creditCard")]
        public CardInfo CreditCard { get; set; }

        [JsonProperty("payPal")]
        public object PayPal { get; set; }

        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("priceBasic")]
        public decimal PriceBasic { get; set; }

        [JsonProperty("priceExtras")]
        public decimal PriceExtras { get; set; }

        [JsonProperty("priceHospital")]
        public decimal PriceHospital { get; set; }

        [JsonProperty("paymentFrequency")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentFrequency? PaymentFrequency { get; set; }

        [JsonProperty("directDebitDate")]
        public DateTime DirectDebitDate { get; set; }
    }

    // ScheduledPaymentAmount.
    public sealed class FrequencyAmount
    {
        [JsonProperty("amount")]
        public decimal? Amount { get; set; }

        [JsonProperty("paymentFrequency")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentFrequency? PaymentFrequency { get; set; }
    }

    // PaymentFrequencyOptions: POST DirectDebitPremium.
    public sealed class FrequencyRequest
    {
        [JsonProperty("membershipId")]
        public long? MembershipId { get; set; }

        [JsonProperty("paymentFrequencies")]
        public PaymentFrequency[] PaymentFrequencies { get; set; }
    }

    // BankAccount2: the bank of a BSB.
    public sealed class BankBranch
    {
        [JsonProperty("bsb")]
        public string Bsb { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }
    }

    // SystemStatus.
    public sealed class PaymentSystemStatus
    {
        [JsonProperty("systemAvailable")]
        public bool SystemAvailable { get; set; }
    }

    // DirectDebitSchedule: POST ProcessDirectDebitDetails.
    public sealed class DirectDebitScheduleRequest
    {
        [JsonProperty("membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty("bankAccountDetails")]
        public BankAccountInfo BankAccount { get; set; }

        [JsonProperty("paymentFrequency")]
        public PaymentFrequency PaymentFrequency { get; set; }

        [JsonProperty("scheduleStartDate")]
        public DateTime ScheduledStartDate { get; set; }

        [JsonProperty("organisationId")]
        public int? OrganisationId { get; set; }

        [JsonProperty("personPaymentCardId")]
        public int? PaymentCardId { get; set; }
    }

    // DirectDebitPayment: POST ProcessOneOffPayment.
    public sealed class OneOffPaymentRequest
    {
        [JsonProperty("membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("paymentDate")]
        public DateTime PaymentDate { get; set; }

        [JsonProperty("bankAccountDetails")]
        public BankAccountInfo BankAccount { get; set; }

        [JsonProperty("organisationId")]
        public int? OrganisationId { get; set; }

        [JsonProperty("personPaymentCardId")]
        public int? PaymentCardId { get; set; }
    }

    // PaymentIdentity: POST AddNewCreditCard.
    public sealed class CardRegistrationRequest
    {
        [JsonProperty("membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty("personId")]
        public long? PersonId { get; set; }

        [JsonProperty("stt_token")]
        public string SttToken { get; set; }

        [JsonProperty("cardHolderName")]
        public string CardHolderName { get; set; }
    }

    // ArrearsStatus: POST ArrearsInformation (arrearsUptoDate as yyyy-MM-dd).
    public sealed class ArrearsRequest
    {
        [JsonProperty("membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty("arrearsUptoDate")]
        public string ArrearsUptoDate { get; set; }
    }

    // AccountBalance.
    public sealed class ArrearsBalance
    {
        [JsonProperty("outstandingAmountToday")]
        public decimal OutstandingAmountToday { get; set; }

        [JsonProperty("remainingOutstandingAmount")]
        public decimal RemainingOutstandingAmount { get; set; }

        [JsonProperty("totalAmount")]
        public decimal TotalAmount { get; set; }
    }

    // PaymentDateChange: POST membership/{n}/CatchupPaymentCalculator.
    public sealed class ScheduleChangeRequest
    {
        [JsonProperty("newScheduledPaymentDate")]
        public DateTime NewScheduledPaymentDate { get; set; }

        [JsonProperty("catchupPaymentDate")]
        public DateTime? CatchupPaymentDate { get; set; }
    }

    // CatchUpBalance (amounts as invariant text).
    public sealed class CatchUpAmount
    {
        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("adjustedBalance")]
        public string AdjustedBalance { get; set; }

        [JsonProperty("catchUpDays")]
        public int CatchUpDays { get; set; }
    }

    // ServiceMessage.
    public sealed class ServiceMessage
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("severity")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ServiceSeverity? Severity { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public enum ServiceSeverity
    {
        NotSet,
        Information,
        Warning,
        Error,
    }

    public enum ServiceStatus
    {
        NotSet,
        Information,
        Warning,
        Conflict,
        Error,
        Success,
    }

    // PaymentResponse: the answer to a direct debit set up or changed.
    public sealed class DirectDebitResult
    {
        [JsonProperty("entity")]
        public DirectDebitResultEntity Entity { get; set; }

        [JsonProperty("results")]
        public ServiceMessage[] Results { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ServiceStatus Status { get; set; }
    }

    // PaymentDetails4.
    public sealed class DirectDebitResultEntity
    {
        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo { get; set; }

        [JsonProperty("paymentDate")]
        public DateTime? PaymentDate { get; set; }

        [JsonProperty("requestedDate")]
        public DateTime? RequestedDate { get; set; }

        [JsonProperty("amount")]
        public decimal? Amount { get; set; }

        [JsonProperty("paymentType")]
        public PaymentMethodType PaymentType { get; set; }

        [JsonProperty("paymentMethod")]
        public PaymentMethodKind PaymentMethod { get; set; }

        [JsonProperty("bankAccount")]
        public BankAccountInfo BankAccount { get; set; }

        [JsonProperty("creditCard")]
        public CardInfo CreditCard { get; set; }
    }

    // PaymentStatusResponse: the answer to a single payment.
    public sealed class PaymentResult
    {
        [JsonProperty("entity")]
        public PaymentResultEntity Entity { get; set; }

        [JsonProperty("results")]
        public ServiceMessage[] Results { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ServiceStatus Status { get; set; }
    }

    // PaymentStatusEntity with its PaymentReceipt.
    public sealed class PaymentResultEntity
    {
        [JsonProperty("status")]
        public PaymentReceipt PaymentStatus { get; set; }

        [JsonProperty("newDatePaidTo")]
        public DateTime? NewDatePaidTo { get; set; }
    }

    public sealed class PaymentReceipt
    {
        [JsonProperty("receiptId")]
        public long? ReceiptId { get; set; }

        [JsonProperty("transactionId")]
        public long? TransactionId { get; set; }

        [JsonProperty("transactionStatus")]
        public string TransactionStatus { get; set; }

        [JsonProperty("receiptStatus")]
        public string ReceiptStatus { get; set; }

        [JsonProperty("rejectionReason")]
        public string RejectionReason { get; set; }
    }

    // PaymentTransactionRequest: POST CatchUpPaymentCalculator (cover from effectiveMonth to paymentDueDate).
    public sealed class CoverCalculationRequest
    {
        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("effectiveMonth")]
        public DateTime EffectiveMonth { get; set; }

        [JsonProperty("paymentAmountBasic")]
        public decimal PaymentAmountBasic { get; set; }

        [JsonProperty("paymentAmountExtras")]
        public decimal PaymentAmountExtras { get; set; }

        [JsonProperty("paymentAmountHospital")]
        public decimal PaymentAmountHospital { get; set; }

        [JsonProperty("paymentDueDate")]
        public DateTime PaymentDueDate { get; set; }
    }

    // PaymentTransactionDirectDebitRequest: POST PaymentTransactionDirectDebit.
    public sealed class DirectDebitTransactionRequest
    {
        [JsonProperty("cogid")]
        public long Cogid { get; set; }

        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("paymentAmountBasic")]
        public decimal PaymentAmountBasic { get; set; }

        [JsonProperty("paymentAmountExtras")]
        public decimal PaymentAmountExtras { get; set; }

        [JsonProperty("paymentAmountHospital")]
        public decimal PaymentAmountHospital { get; set; }

        [JsonProperty("paymentOption")]
        public PaymentOption PaymentOption { get; set; }

        [JsonProperty("paymentFrequency")]
        public PaymentFrequency PaymentFrequency { get; set; }

        [JsonProperty("desiredDebitDate")]
        public DateTime DesiredDebitDate { get; set; }

        [JsonProperty("directDebitEscalationOption")]
        public bool DirectDebitEscalationOption { get; set; }

        [JsonProperty("paymentDetails")]
        public PaymentMethods PaymentDetails { get; set; }

        [JsonProperty("effectiveMonth")]
        public DateTime EffectiveMonth { get; set; }
    }

    // PaymentTransactionOneOffRequest: POST PaymentTransaction.
    public sealed class OneOffTransactionRequest
    {
        [JsonProperty("cogid")]
        public long Cogid { get; set; }

        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("paymentAmountBasic")]
        public decimal PaymentAmountBasic { get; set; }

        [JsonProperty("paymentAmountExtras")]
        public decimal PaymentAmountExtras { get; set; }

        [JsonProperty("paymentAmountHospital")]
        public decimal PaymentAmountHospital { get; set; }

        [JsonProperty("paymentFrequencyType")]
        public PaymentFrequency PaymentFrequencyType { get; set; }

        [JsonProperty("effectiveMonth")]
        public DateTime EffectiveMonth { get; set; }

        [JsonProperty("desiredPaymentDebitDate")]
        public DateTime DesiredPaymentDebitDate { get; set; }

        [JsonProperty("paymentDetails")]
        public PaymentMethods PaymentDetails { get; set; }
    }

    // PaymentWithDigitalOnboardingRequest: POST PaymentInformationWithDigitalOnboarding.
    public sealed class DebitDatesRequest
    {
        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("includeChildren")]
        public bool IncludeChildren { get; set; }

        [JsonProperty("desiredPaymentDebitDate")]
        public DateTime DesiredPaymentDebitDate { get; set; }
    }

    // DatePickerState (no JSON names: its property names).
    public sealed class DebitDates
    {
        public DateTime MaximumDate { get; set; }

        public DateTime MinimumDate { get; set; }

        public DateTime SelectedDate { get; set; }
    }
}
