/*
 * Payment-date checks for the repository. Every method except CheckReadyAndEnabledAsync fetches
 * the current payment details through GetCurrentPaymentDetailsAsync and compares DatePaidTo and
 * NextPaymentDueDate, cut to dates, with today. GetPaymentProgressChartDataAsync builds a
 * date-picker window that starts today and passes its bounds to SetDateBounds or ApplyDateRange
 * according to the payment option. The other methods return flags. CheckDirectDebitPaymentAsync
 * also logs an analytics event and shows an alert when it returns true.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        /// <inheritdoc/>
        public async Task<DatePickerState?> GetPaymentProgressChartDataAsync()
        {
            PaymentDetails3 paymentDetailsResponse = await GetCurrentPaymentDetailsAsync();

            // Without a paid-to date no chart is built, so datePaidTo below always holds a value.
            if (paymentDetailsResponse is null || !paymentDetailsResponse.DatePaidTo.HasValue)
            {
                return null;
            }

            // The defaults run from today to MaximumSelectableMonths ahead. The helpers below may
            // change them for direct debit or agent branch, while a null or other option keeps
            // them unchanged.
            var paymentProgressChartData = new DatePickerState
            {
                MaximumDate = DateTime.Now.Date.AddMonths(MaximumSelectableMonths),
                MinimumDate = DateTime.Now.Date,
                SelectedDate = DateTime.Now.Date,
            };

            DateTime? datePaidTo = paymentDetailsResponse.DatePaidTo != null
                ? paymentDetailsResponse.DatePaidTo.Value.Date
                : null;

            DateTime? nextDueDate = paymentDetailsResponse.NextPaymentDueDate != null
                ? paymentDetailsResponse.NextPaymentDueDate.Value.Date
                : null;

            var currentDate = DateTime.Now.Date;
            var paymentOption = paymentDetailsResponse.PaymentOption;

            if (paymentOption is not null)
            {
                switch (paymentOption.Value)
                {
                    case PaymentOption.DirectDebit:
                        // Direct debit needs a next due date to bound the chart, whereas agent
                        // branch passes nextDueDate on even when it is null.
                        if (nextDueDate == null)
                        {
                            return null;
                        }

                        SetDateBounds(datePaidTo, currentDate, nextDueDate, paymentProgressChartData);
                        break;
                    case PaymentOption.AgentBranch:
                        ApplyDateRange(datePaidTo, currentDate, nextDueDate, paymentProgressChartData);
                        break;
                }
            }

            return paymentProgressChartData;
        }

        /// <inheritdoc/>
        public async Task<bool> CheckDirectDebitPaymentAsync()
        {
            var result = false;

            PaymentDetails3 paymentDetailsResponse = await GetCurrentPaymentDetailsAsync();

            if (paymentDetailsResponse == null)
            {
                return result;
            }

            var isInArrears = this.configurationProvider.Value.IsInArrears;

            DateTime? datePaidTo = paymentDetailsResponse.DatePaidTo;
            DateTime? nextPaymentDueDate = paymentDetailsResponse.NextPaymentDueDate;

            // This returns true only when the arrears status is known and false, the paid-to date
            // is before today (UTC) and the next due date is after today. A null date makes its
            // comparison false, so the method returns false. For example, paid to the 3rd, due on
            // the 10th and today the 5th passes all three tests.
            if (isInArrears == null || isInArrears.Value ||
                !(datePaidTo < DateTime.UtcNow.Date) ||
                !(DateTime.UtcNow.Date < nextPaymentDueDate))
            {
                return false;
            }

            // Log direct debit message displayed analytics event
            this.analyticsTracker.Value.LogEvent(
                StringTable.Text283,
                logTealium: false,
                logAppCenter: false);

            await this.paymentRepository.Value.ShowMessage(
                AppResources.DirectDebitDoneAlertBody,
                AppResources.DirectDebitDoneAlertTitle,
                AppResources.OkButton,
                null);

            result = true;

            return result;
        }

        /// <inheritdoc/>
        public async Task<bool> CheckReadyAndEnabledAsync()
        {
            // Both tasks start before either is awaited, so they run concurrently.
            var readyTask = this.configurationProvider.Value.IsReadyAsync();
            var paymentFeatureTask = this.IsPaymentFeatureOnAsync();

            await Task.WhenAll(readyTask, paymentFeatureTask);
            // The permission is checked only when configuration reports ready. Otherwise the
            // result rests on the payment feature flag alone.
            if (await readyTask)
            {
                if (!this.configurationProvider.Value.Permissions.HasFlag(SecurityPermissions.AccessPayment))
                {
                    return false;
                }
            }

            return await paymentFeatureTask;
        }

        /// <inheritdoc/>
        public async Task<bool> IsDdPaymentDueTodayOrOverdue()
        {
            var paymentDetailsResponse = await GetCurrentPaymentDetailsAsync();

            // A missing payment option, or any option other than direct debit, reports true.
            if (paymentDetailsResponse?.PaymentOption == null)
            {
                return true;
            }

            if (paymentDetailsResponse.PaymentOption.Value != PaymentOption.DirectDebit)
            {
                return true;
            }

            var nextPaymentDate = paymentDetailsResponse.NextPaymentDueDate?.Date;

            var datePaidTo = paymentDetailsResponse.DatePaidTo?.Date;

            // The result needs the paid-to date to be before today and the next due date to be
            // today or later, both in UTC. A null date makes its flag false. For example, paid to
            // the 1st, due on the 8th and today the 5th gives true.
            var isDueTodayOrOverdue = nextPaymentDate != null ? nextPaymentDate >= DateTime.UtcNow.Date : false;

            var isTooEarlyToShow = datePaidTo != null ? datePaidTo.Value.Date < DateTime.UtcNow.Date : false;

            return isTooEarlyToShow && isDueTodayOrOverdue;
        }

        public async Task<bool> AreDirectDebitDatesCurrentAsync(bool matchAll)
        {
            var paymentDetailsResponse = await GetCurrentPaymentDetailsAsync();

            // As in IsDdPaymentDueTodayOrOverdue, a missing or non-direct-debit option reports
            // true.
            if (paymentDetailsResponse?.PaymentOption == null)
            {
                return true;
            }

            if (paymentDetailsResponse.PaymentOption.Value != PaymentOption.DirectDebit)
            {
                return true;
            }

            var nextPaymentDate = paymentDetailsResponse.NextPaymentDueDate?.Date;

            var datePaidTo = paymentDetailsResponse.DatePaidTo?.Date;

            // A date counts as current when it is today or later in UTC, and a null date is never
            // current. matchAll chooses whether both dates or just one must be current.
            var isNextPaymentCurrent = nextPaymentDate != null ? nextPaymentDate.Value >= DateTime.UtcNow.Date : false;

            var isDatePaidToCurrent = datePaidTo != null ? datePaidTo.Value >= DateTime.UtcNow.Date : false;

            return matchAll
                ? isNextPaymentCurrent && isDatePaidToCurrent
                : isNextPaymentCurrent || isDatePaidToCurrent;
        }
    }
}
