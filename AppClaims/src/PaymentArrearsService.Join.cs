/*
 * Connects payment code written against the request types of the MyBravavel.Model namespace below
 * to IPaymentApi. The partial PaymentArrearsService gains short members that forward to its
 * existing methods. PaymentArrearsApi converts each of those requests into the API's own model and
 * sends it without a cancellation token. Date helpers flag weekends and public holidays, and the
 * remaining partial classes and enums add the fields and choices those requests and their screens
 * set.
 */
namespace App.Claims
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

    /// <summary>
    /// IPaymentService's names for this version's members, and the names its pieces call one another by.
    /// </summary>
    internal sealed partial class PaymentArrearsService
    {
        /// <summary>
        /// Falls back to 0 when the profile has no membership id, so callers never see null.
        /// </summary>
        long MemberNumber => this.lazyProfileService.Value.MembershipId.GetValueOrDefault();

        /// <summary>
        /// Falls back to 0 when there is no membership or no logged-in person.
        /// </summary>
        long PersonNumber => this.lazyProfileService.Value.Membership?.LoggedInPersonId ?? 0;

        /// <summary>
        /// A null membershipId is passed straight through to the arrears calculator request.
        /// </summary>
        public Task<AccountBalance> GetArrearsDetailsAsync(string membershipId = null) => this.GetArrearsCalculatorResponseAsync(membershipId);

        /// <summary>
        /// Returns only the bank name for the bsb, or null when the API gives no result. It uses
        /// the shared bankDetailsCts token, so cancelling that token stops the lookup.
        /// </summary>
        public async Task<string> GetPaymentBankDetailsAsync(string bsb) => (await this.paymentApi.Value.GetPaymentBankDetailsAsync(bsb, this.bankDetailsCts.Token))?.Name;

        /// <summary>
        /// Uses CancellationToken.None, so a warm-up cannot be cancelled once it has started.
        /// </summary>
        Task WarmUpCacheAsync() => this.ReloadPaymentsAsync(CancellationToken.None);

        Task RefreshPaymentInfoAsync() => this.RefreshPaymentsInfoCacheAsync();

        Task LoadPaymentFrequenciesAsync(CancellationToken cancellationToken) => this.RefreshPaymentOptionsAsync(cancellationToken);

        Task RefreshArrearsAsync(CancellationToken cancellationToken) => this.RefreshDirectDebitDetailsAsync(cancellationToken);

        Task ClearArrearsAsync() => this.SetExpiredAsync();

        Task<bool> HasPendingChangesAsync() => this.CanAccessPaymentsAsync();

        Task<ScheduledPaymentAmount[]> GetPaymentOptionsAsync(CancellationToken cancellationToken) => this.GetPaymentFrequencyDetailsAsync(cancellationToken);

        /// <summary>
        /// Message handler that ignores both sender and message and runs Initialise again.
        /// </summary>
        void OnPaymentsCleared(object? sender, AuthorityChangedMessage message) => this.Initialise();
    }

    /// <summary>
    /// The service's first API generation's requests, handed to the running API's requests.
    /// </summary>
    internal static class PaymentArrearsApi
    {
        /// <summary>
        /// ApplicationId becomes MembershipId. A null DirectDebitRequestDetails leaves the bank
        /// account null and the frequency and start date at their defaults instead of throwing.
        /// </summary>
        public static Task<PaymentResponse> ProcessDirectDebitDetailsAsync(this IPaymentApi api, MyBravavel.Model.DirectDebitProcessRequest request) =>
            api.ProcessDirectDebitDetailsAsync(
                new DirectDebitSchedule
                {
                    MembershipId = request.ApplicationId,
                    BankAccount = request.DirectDebitRequestDetails?.BankAccountDetails,
                    PaymentFrequency = request.DirectDebitRequestDetails?.FrequencyType ?? default,
                    ScheduledStartDate = request.DirectDebitRequestDetails?.BankAccountDetails?.SelectedDate ?? default,
                },
                CancellationToken.None);

        /// <summary>
        /// A null OneOffPaymentDetailsRequest throws here. PaymentDate must match dd-MM-yyyy
        /// exactly, with a two-digit day and month and a four-digit year, and a slash-separated
        /// value makes ParseExact throw FormatException. PaymentCardId is null when no card details
        /// are given.
        /// </summary>
        public static Task<PaymentStatusResponse> ProcessOneOffPaymentAsync(this IPaymentApi api, MyBravavel.Model.OneOffPaymentRequest request) =>
            api.ProcessOneOffPaymentAsync(
                new DirectDebitPayment
                {
                    MembershipId = request.ApplicationId,
                    Amount = request.OneOffPaymentDetailsRequest.Amount,
                    PaymentDate = DateTime.ParseExact(request.OneOffPaymentDetailsRequest.PaymentDate, "dd-MM-yyyy", CultureInfo.InvariantCulture),
                    BankAccount = request.OneOffPaymentDetailsRequest.BankAccountDetails,
                    PaymentCardId = request.OneOffPaymentDetailsRequest.CardDetails?.PaymentCardId,
                },
                CancellationToken.None);

        /// <summary>
        /// CardNumber is sent as SttToken. CardType, CardExpiry, BillingAddressId and ProviderId
        /// are not mapped, and a null CreditCardRequestDetails throws.
        /// </summary>
        public static Task<CreditCard> AddNewCreditCardAsync(this IPaymentApi api, MyBravavel.Model.AddCreditCardRequest request) =>
            api.AddNewCreditCardAsync(
                new PaymentIdentity
                {
                    MembershipId = request.ApplicationId,
                    PersonId = request.CreditCardRequestDetails.PartyAccountId,
                    SttToken = request.CreditCardRequestDetails.CardNumber,
                    CardHolderName = request.CreditCardRequestDetails.CardHolderName,
                },
                CancellationToken.None);
    }

    /// <summary>
    /// The days a direct debit does not fall on.
    /// </summary>
    internal static class PaymentDateExtensions
    {
        /// <summary>
        /// True for Saturday and Sunday only.
        /// </summary>
        public static bool IsWeekend(this DateTime date) => date.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;

        /// <summary>
        /// Builds a new PublicHoliday calendar on each call and asks it whether the date is an
        /// Australian public holiday.
        /// </summary>
        public static bool IsBankHoliday(this DateTime date) => new PublicHoliday.AustraliaPublicHoliday().IsPublicHoliday(date);
    }

    /// <summary>
    /// Cache keys the service expires.
    /// </summary>
    internal static class VaultDataKeys
    {
        /// <summary>
        /// nameof makes each key's value equal to its own name, for example
        /// "PaymentDetailsResponse".
        /// </summary>
        public const string PaymentDetailsResponse = nameof(PaymentDetailsResponse);

        public const string ArrearsDebtCalculatorResponse = nameof(ArrearsDebtCalculatorResponse);
    }

    public sealed partial class PaymentDetails3
    {
        public DateTime? PaymentDate { get; set; }

        public DateTime? DirectDebitThirdTransactionDate { get; set; }
    }

    public sealed partial class DatePickerState
    {
        public DateTime Payment2Date { get; set; }

        public DateTime Payment3Date { get; set; }

        public DateTime Payment4Date { get; set; }
    }

    public sealed partial class ScheduledPaymentAmount
    {
        /// <summary>
        /// Starts as an empty array, so the property can be enumerated without a null check.
        /// </summary>
        public PaymentFrequencyAmount[] PaymentFrequencyAmounts { get; set; } = Array.Empty<PaymentFrequencyAmount>();
    }

    public sealed class PaymentFrequencyAmount
    {
        public decimal FrequencyMonthly { get; set; }
    }

    public sealed partial class BankAccountDetails
    {
        /// <summary>
        /// Held as an int, so this amount can only be a whole number.
        /// </summary>
        public int DirectDebitAmount { get; set; }

        /// <summary>
        /// Becomes the schedule's ScheduledStartDate when a direct debit is processed.
        /// </summary>
        public DateTime SelectedDate { get; set; }

        public string CardNumber { get; set; }

        public CardType CardType { get; set; }

        public string CardExpiry { get; set; }

        public string CardHolderName { get; set; }

        public string CardToken { get; set; }
    }

    public sealed partial class CreditCardDetails
    {
        public string CardExpiry { get; set; }

        public string CardToken { get; set; }
    }
}

namespace my_bravavel.Constants
{
    /// <summary>
    /// How a one-off payment is made.
    /// </summary>
    public enum PaymentType
    {
        BankAccount,
        CreditCard,
    }

    /// <summary>
    /// The kind of direct debit request.
    /// </summary>
    public enum PaymentProcessOption
    {
        NewDDProcess,
    }
}

namespace MyBravavel.Model
{
    using App.Claims;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

    public sealed class DirectDebitRequestDetails
    {
        public long ApplicationId { get; set; }

        public BankAccountDetails BankAccountDetails { get; set; }

        public PaymentFrequencyType FrequencyType { get; set; }

        public LastPaymentDetails LastPaymentDetails { get; set; }
    }

    public sealed class LastPaymentDetails
    {
        public int LastPaymentDate { get; set; }
    }

    public sealed class DirectDebitProcessRequest
    {
        /// <summary>
        /// Becomes the API request's MembershipId.
        /// </summary>
        public long ApplicationId { get; set; }

        public int PaymentOption { get; set; }

        public int ProcessOption { get; set; }

        public DirectDebitRequestDetails DirectDebitRequestDetails { get; set; }
    }

    public sealed class OneOffPaymentDetailsRequest
    {
        public decimal Amount { get; set; }

        /// <summary>
        /// Stored as text and read with the exact dd-MM-yyyy format when the one-off payment is
        /// sent.
        /// </summary>
        public string PaymentDate { get; set; }

        public int PaymentMethodType { get; set; }

        public int? PaymentReferenceNumber { get; set; }

        public int? TransactionId { get; set; }

        public BankAccountDetails BankAccountDetails { get; set; }

        public CreditCardDetails CardDetails { get; set; }
    }

    public sealed class OneOffPaymentRequest
    {
        /// <summary>
        /// Becomes the API request's MembershipId.
        /// </summary>
        public long ApplicationId { get; set; }

        public int PaymentOption { get; set; }

        public OneOffPaymentDetailsRequest OneOffPaymentDetailsRequest { get; set; }
    }

    public sealed class CreditCardRequestDetails
    {
        /// <summary>
        /// Becomes the API request's PersonId when a card is added.
        /// </summary>
        public long? PartyAccountId { get; set; }

        public string CardNumber { get; set; }

        public string CardType { get; set; }

        public string CardExpiry { get; set; }

        public long BillingAddressId { get; set; }

        public string CardHolderName { get; set; }

        public long ProviderId { get; set; }
    }

    public sealed class AddCreditCardRequest
    {
        /// <summary>
        /// Becomes the API request's MembershipId.
        /// </summary>
        public long ApplicationId { get; set; }

        public int PaymentOption { get; set; }

        public int ProcessOption { get; set; }

        public CreditCardRequestDetails CreditCardRequestDetails { get; set; }
    }
}
