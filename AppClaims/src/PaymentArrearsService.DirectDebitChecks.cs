/*
 * Decides whether a direct-debit member may go on with a payment step, using the current payment
 * details, the profile's arrears flag and today's UTC date, and requests arrears and catch-up
 * figures from the payment API. When the payment option is not direct debit, including when no
 * details came back, both checks pass at once. Each of the two calculator requests first cancels
 * the previous request of its own kind through its own token source field, so only the newest
 * one's token stays live. SetExpiredAsync marks the stored payment-details and arrears-calculator
 * entries as expired.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;


namespace App.Claims
{
    internal sealed partial class PaymentArrearsService : CoverMembershipService, IDisposable
    {
        /// <summary>
        /// combineWithAnd chooses whether both the next due date and the paid-to date must be today
        /// or later, or only one of them.
        /// </summary>
        private async Task<bool> CheckDirectDebitDateIsInFutureAsync(bool combineWithAnd)
        {

            var cachedCurrentPaymentDetailsResponse = await GetCurrentPaymentDetailsAsync();

            if (cachedCurrentPaymentDetailsResponse?.PaymentOption != PaymentOption.DirectDebit)
            {
                return true;
            }

            var due = cachedCurrentPaymentDetailsResponse?.NextPaymentDueDate;
            var paidTillDate = cachedCurrentPaymentDetailsResponse.DatePaidTo;

            // A missing date makes its comparison false. For example, with the due date yesterday
            // and the paid-to date tomorrow, AND gives false and OR gives true.
            var dueDateGreaterThanOrEqualTodaysDate = due?.Date >= DateTime.UtcNow.Date;

            var paidTillDateGreaterThanOrEqualTodaysDate = paidTillDate?.Date >= DateTime.UtcNow.Date;

            return combineWithAnd
                ? dueDateGreaterThanOrEqualTodaysDate && paidTillDateGreaterThanOrEqualTodaysDate
                : dueDateGreaterThanOrEqualTodaysDate || paidTillDateGreaterThanOrEqualTodaysDate;
        }

        private async Task<bool> CheckUserDirectDebitDetailsAsync2()
        {
            
            var cachedCurrentPaymentDetailsResponse = await GetCurrentPaymentDetailsAsync();

            var isArrears = lazyProfileService.Value.IsInArrears;

            var currentPaymentDetailsPaymentOption = cachedCurrentPaymentDetailsResponse?.PaymentOption;
            var currentPaymentDetailsDatePaidTo = cachedCurrentPaymentDetailsResponse?.DatePaidTo;
            var currentPaymentDetailsNextPaymentDueDate = cachedCurrentPaymentDetailsResponse?.NextPaymentDueDate;

            if (currentPaymentDetailsPaymentOption != PaymentOption.DirectDebit)
            {
                return true;
            }

            // Missing dates or an unknown arrears state show the technical-issues dialog and block
            // the step.
            if (currentPaymentDetailsDatePaidTo == null ||
                currentPaymentDetailsNextPaymentDueDate == null ||
                isArrears == null)
            {
                await lazyFrequencyService.Value.ShowTechnicalIssuesDialogAsync(null);
                return false;
            }

            // A member already in arrears passes without the date checks.
            if (isArrears.Value)
            {
                return true;
            }

            var isPaidToSameAsDueDate = DateTime.Equals(
                currentPaymentDetailsDatePaidTo.Value.Date,
                currentPaymentDetailsNextPaymentDueDate.Value.Date);

            var isDueDateInFuture = currentPaymentDetailsNextPaymentDueDate?.Date >= DateTime.UtcNow.Date;
            var isPaidToInFuture = currentPaymentDetailsDatePaidTo?.Date >= DateTime.UtcNow.Date;

            // Blocks when the due date is today or later and the paid-to date falls on the same
            // day. For example, due on the 10th, paid to the 10th, today the 5th.
            var isDueDateInFutureAndPaidTo = isDueDateInFuture && isPaidToSameAsDueDate;
            // Also blocks when the paid-to date is later than the due date and either date is
            // today or later. With due and paid-to both on the 1st and today the 5th, neither rule
            // holds, so the step passes.
            var isPaidToAfterDueDate = (isDueDateInFuture || isPaidToInFuture)
                                       && currentPaymentDetailsDatePaidTo > currentPaymentDetailsNextPaymentDueDate;

            if (!isDueDateInFutureAndPaidTo && !isPaidToAfterDueDate)
            {
                return true;
            }

            // The analytics event is logged before the alert, and the step is then refused.
            lazyPaymentRepository.Value.LogEvent(AnalyticsEvents.TriggerTriggerProductPageDirectDebitError, null, false, false, null);

            await lazyFrequencyService.Value.ShowMessage(AppResources.DirectDebitDoneAlertBody, AppResources.DirectDebitDoneAlertTitle);
            return false;
        }

        async Task SetExpiredAsync()
        {
            await lazyDateService.Value.SetExpiredAsync(VaultDataKeys.PaymentDetailsResponse);
            await lazyDateService.Value.SetExpiredAsync(VaultDataKeys.ArrearsDebtCalculatorResponse);
        }

        async Task<AccountBalance> GetArrearsCalculatorResponseAsync(string arrearsUpToDate)
        {
            // Without a membership id no request is made and null is returned.
            if (!lazyProfileService.Value.MembershipId.HasValue)
            {
                return null;
            }
            // Cancels any earlier arrears request still in flight before starting a new one.
            cancelDirectDebitChecks?.Cancel();
            cancelDirectDebitChecks = new System.Threading.CancellationTokenSource();
            var arrearsCalculatorRequest = new ArrearsStatus()
            {
                MembershipId = lazyProfileService.Value.MembershipId.Value,
                ArrearsUptoDate = arrearsUpToDate,
            };
            return await paymentApi.Value.GetArrearsDetailsAsync(arrearsCalculatorRequest, cancelDirectDebitChecks.Token);
        }

        

        async Task<CatchUpBalance> GetOptionCatchupPaymentCalculatorResponseAsync(DateTime catchupPaymentDate, DateTime newScheduledpaymentDate)
        {
            var membershipId = lazyProfileService.Value.MembershipId;
            if (!membershipId.HasValue)
            {
                return null;
            }
            // Uses a separate token source, so catch-up requests never cancel arrears requests.
            cancelCatchupCalculator?.Cancel();
            cancelCatchupCalculator = new System.Threading.CancellationTokenSource();
            var catchupPaymentCalculatorRequest = new PaymentDateChange()
            {
               CatchupPaymentDate = catchupPaymentDate,
               NewScheduledPaymentDate = newScheduledpaymentDate,
            };
            return await paymentApi.Value.CatchupPaymentCalculatorAsync(membershipId.Value, catchupPaymentCalculatorRequest, cancelCatchupCalculator.Token);
        }
    }
}
