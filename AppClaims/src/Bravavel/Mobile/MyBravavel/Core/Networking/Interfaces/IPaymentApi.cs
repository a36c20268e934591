/*
 * Declares the Refit contract for payment endpoints: bank lookups keyed by bsbNumber, system
 * status, current payment and direct debit details, premium and catch-up calculations, and calls
 * that submit direct debit, one-off and credit card payments. GETs take their identifiers in the
 * route. POSTs send the request model marked [Body] and get a typed reply, and a failed status
 * surfaces as a Refit exception. The later Post* methods default their token, so callers may leave
 * it out.
 */
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface IPaymentApi : IBffApiClientInterface
    {
        /// <summary>
        /// bsbNumber is a string, so its exact text, leading zeros included, goes into the path.
        /// Compare GetPaymentBankDetailsAsync, which calls the reference variant of this route.
        /// </summary>
        [Get("/api/payment/{bsbNumber}/bank")]
        Task<BankAccount2> GetBankDetailsAsync(string bsbNumber, CancellationToken token);

        [Get("/api/payment/CheckPaymentSystemStatus")]
        Task<SystemStatus> CheckPaymentSystemStatusAsync(CancellationToken token);

        [Get("/api/payment/membership/{memberNumber}/CurrentPaymentDetails")]
        Task<PaymentDetails3> GetCurrentPaymentDetailsAsync(long memberNumber, CancellationToken token);

        /// <summary>
        /// This route and the next both end with a slash, and that slash is sent as part of the
        /// path.
        /// </summary>
        [Get("/api/payment/membership/{membershipId}/PendingSinglePaymentTransactions/")]
        Task<StatusResponse[]> GetPendingSinglePaymentTransactionsAsync(long membershipId, CancellationToken token);

        [Get("/api/payment/membership/{membershipId}/person/{personId}/CurrentDirectDebitDetails/")]
        Task<PaymentDetails2> GetCurrentDirectDebitDetailsAsync(
            long membershipId,
            long personId,
            CancellationToken token);

        /// <summary>
        /// Despite the Get in its name, this is a POST: the frequency options travel as the request
        /// body, and the reply is an array of ScheduledPaymentAmount.
        /// </summary>
        [Post("/api/payment/DirectDebitPremium")]
        Task<ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync([Body] PaymentFrequencyOptions request, CancellationToken token);

        [Get("/api/payment/reference/{bsbNumber}/bank")]
        Task<BankAccount2> GetPaymentBankDetailsAsync(string bsbNumber, CancellationToken token);

        [Post("/api/payment/ProcessDirectDebitDetails")]
        Task<PaymentResponse> ProcessDirectDebitDetailsAsync([Body] DirectDebitSchedule request, CancellationToken token);

        [Post("/api/payment/ProcessOneOffPayment")]
        Task<PaymentStatusResponse> ProcessOneOffPaymentAsync([Body] DirectDebitPayment request, CancellationToken token);

        [Post("/api/payment/ArrearsInformation")]
        Task<AccountBalance> GetArrearsDetailsAsync([Body] ArrearsStatus request, CancellationToken token);

        /// <summary>
        /// This calculator is member-specific: memberNumber fills the path and the date change is
        /// the body. PostCatchUpPaymentCalculatorAsync calls a different route with no member in
        /// the path, but it returns the same CatchUpBalance type.
        /// </summary>
        [Post("/api/payment/membership/{memberNumber}/CatchupPaymentCalculator")]
        Task<CatchUpBalance> CatchupPaymentCalculatorAsync(
            long memberNumber,
            [Body] PaymentDateChange request,
            CancellationToken token);

        [Post("/api/payment/AddNewCreditCard")]
        Task<CreditCard> AddNewCreditCardAsync([Body] PaymentIdentity request, CancellationToken token);

        [Post("/api/payment/CatchUpPaymentCalculator")]
        Task<CatchUpBalance> PostCatchUpPaymentCalculatorAsync([Body] PaymentTransactionRequest request, CancellationToken token = default);

        [Post("/api/payment/PaymentTransactionDirectDebit")]
        Task<PaymentResponse> PostPaymentTransactionDirectDebitAsync([Body] PaymentTransactionDirectDebitRequest request, CancellationToken token = default);

        [Post("/api/payment/PaymentTransaction")]
        Task<PaymentStatusResponse> PostPaymentTransactionAsync([Body] PaymentTransactionOneOffRequest request, CancellationToken token = default);

        /// <summary>
        /// cogId fills the path; the card number and expiry go in the query.
        /// </summary>
        [Post("/api/payment/{cogId}/CreditCard")]
        Task<CreditCard> CreateUserPaymentMethodCreditCardAsync(long cogId, long? creditCardNumber, string expiryMonth, string expiryYear, CancellationToken token = default);

        [Post("/api/payment/PaymentInformationWithDigitalOnboarding")]
        Task<DatePickerState> PostPaymentInformationWithDigitalOnboardingAsync([Body] PaymentWithDigitalOnboardingRequest request, CancellationToken token = default);
    }
}
