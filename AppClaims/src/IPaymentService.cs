/*
 * Contract for payments and direct debit. It reads pending and current payment details, arrears
 * and frequencies, computes catch-up balances between two dates, processes direct debit and
 * one-off payments, and adds credit cards. Both Process methods take a long membership id and
 * optional card and transaction ids.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IPaymentService
    {
        /// <summary>
        /// Read synchronously, unlike the async queries below.
        /// </summary>
        int MaximumSelectableMonths { get; }

        Task<StatusResponse[]> GetPendingSinglePaymentTransactionsAsync();

        Task<PaymentDetails3> GetCurrentPaymentDetailsAsync();

        /// <summary>
        /// The membership id here is a string rather than the long the Process methods take, and it
        /// may be omitted.
        /// </summary>
        Task<AccountBalance> GetArrearsDetailsAsync(string membershipId = null);

        Task<PaymentDetails2> GetCurrentDirectDebitDetailsAsync();

        Task<ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync();

        Task<CatchUpBalance> GetCatchupPaymentCalculatorAsync(DateTime startDate, DateTime endDate);

        Task<PaymentResponse> ProcessDirectDebitDetailsAsync(
            long membershipId,
            BankAccountDetails accountDetails,
            PaymentFrequencyType frequency,
            DateTime startDate,
            int? cardId,
            int? transactionId);

        Task<PaymentStatusResponse> ProcessOneOffPaymentAsync(
            long membershipId,
            decimal amount,
            DateTime paymentDate,
            BankAccountDetails accountDetails,
            int? cardId,
            int? transactionId);

        Task<bool> IsPaymentFeatureOnAsync();

        Task ExpirePaymentsInfoCacheAsync();

        Task<string> GetPaymentBankDetailsAsync(string bsb);

        Task<bool> CheckUserDirectDebitDetailsAsync();

        Task<bool> CheckUserDirectDebitDateIsInFutureAsync(bool forceRefresh = false);

        Task<CreditCard> AddNewCreditCardAsync(
            long membershipId,
            long? partyId,
            string secureId,
            string secureToken);

        bool HasDirectDebitSetup();

        /// <summary>
        /// This check returns a Task&lt;bool&gt; and must be awaited like the others.
        /// </summary>
        Task<bool> CheckUserDirectDebitDateInBetweenToday();

        Task<bool> CheckDptDateInPastAndNextDdDateInFutureAsync();

        Task<DatePickerState> AssignDirectDebitDatesAsync();
    }
}
