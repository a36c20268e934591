/*
 * Reads the member's current payment details and turns them into payment-date picker limits, a
 * payment access decision, and the choice of whether to show a direct-debit-done alert. Each
 * method fetches the details itself through GetCurrentPaymentDetailsAsync, so results do not
 * depend on call order. The only shared state is the lazily resolved profile, payment and message
 * services.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Bravavel.Mobile.GarvaRel.Core.Resources;
    internal sealed partial class PaymentArrearsService : CoverMembershipService, IDisposable
    {
        /// <summary>
        /// Returns null when there are no details or no paid-to date. Otherwise the picker defaults
        /// to today through today plus MaximumSelectableMonths, and only agent-branch and
        /// direct-debit options narrow it. Any other option keeps those defaults.
        /// </summary>
        private async Task<DatePickerState?> GetPaymentDateSelectionAsync()
        {
            PaymentDetails3? paymentDetails = await this.GetCurrentPaymentDetailsAsync();
            if (paymentDetails == null || paymentDetails.DatePaidTo == null)
            {
                return null;
            }

            var newSelection = new DatePickerState();
            newSelection.MaximumDate = DateTime.Now.Date.AddMonths(this.MaximumSelectableMonths);
            newSelection.MinimumDate = DateTime.Now.Date;
            newSelection.SelectedDate = DateTime.Now.Date;
            DatePickerState selection = newSelection;
            DateTime? paidToDate = paymentDetails.DatePaidTo?.Date;
            DateTime? nextDueDate = paymentDetails.NextPaymentDueDate?.Date;
            DateTime today = DateTime.Now.Date;
            var paymentOption = paymentDetails.PaymentOption;
            if (paymentOption != null)
            {
                var option = paymentOption.GetValueOrDefault();
                switch (option)
                {
                    case PaymentOption.AgentBranch:
                        ApplyDateLimits(paidToDate, today, nextDueDate, selection);
                        break;
                    case PaymentOption.DirectDebit:
                        // Direct debit without a next due date gives no picker at all, unlike
                        // agent branch, which passes a null due date on.
                        if (nextDueDate == null)
                        {
                            return null;
                        }

                        this.ApplyDateRange(paidToDate, today, nextDueDate, selection);
                        break;
                }
            }

            return selection;
        }

        private async Task<bool> CanAccessPaymentsAsync()
        {
            // Both tasks start before either is awaited, so the readiness and feature checks run
            // at the same time.
            Task<bool> featureReadyTask = this.lazyProfileService.Value.IsReadyAsync();
            Task<bool> permissionsTask = this.IsPaymentFeatureOnAsync();
            await Task.WhenAll(featureReadyTask, permissionsTask);
            // The permission flag is checked only once the profile reports ready. A profile that
            // is not ready leaves the result to the feature check alone.
            if (await featureReadyTask && !this.lazyProfileService.Value.Permissions.HasFlag(SecurityPermissions.AccessPayment))
            {
                return false;
            }

            return await permissionsTask;
        }

        private async Task<bool> IsDatePaidToInPastAsync()
        {
            var paymentDetails = await this.GetCurrentPaymentDetailsAsync();
            // Null details also land here and return true.
            if (paymentDetails?.PaymentOption != PaymentOption.DirectDebit)
            {
                return true;
            }

            DateTime? nextDueDate = paymentDetails?.NextPaymentDueDate;
            DateTime? paidToDate = paymentDetails?.DatePaidTo;
            // Null dates make these lifted comparisons false, so missing data gives false. These
            // checks use UTC dates, not the local dates the picker uses. For example, paid to
            // yesterday with the next payment due today gives true.
            bool nextDueNotPassed = nextDueDate?.Date >= DateTime.UtcNow.Date;
            return paidToDate?.Date < DateTime.UtcNow.Date & nextDueNotPassed;
        }

        private async Task<bool> ShowDirectDebitDoneMessageIfNeededAsync()
        {
            var paymentDetails = await this.GetCurrentPaymentDetailsAsync();
            if (paymentDetails == null)
            {
                return false;
            }

            var paidToDate = paymentDetails.DatePaidTo;
            var nextDueDate = paymentDetails.NextPaymentDueDate;
            // Only an explicit false counts; an unknown arrears state shows nothing.
            if (this.lazyProfileService.Value.IsInArrears != null && this.lazyProfileService.Value.IsInArrears is false)
            {
                var today = DateTime.UtcNow.Date;
                if (paidToDate != null && paidToDate.Value < today)
                {
                    var currentDate = DateTime.UtcNow.Date;
                    // The comparison is strict, so on the due date itself no alert is shown.
                    if (nextDueDate != null && currentDate < nextDueDate)
                    {
                        this.lazyPaymentRepository.Value.LogEvent(AnalyticsEvents.GarvaRelCurrentMembersSendPaymentDoneEvent);
                        await this.lazyFrequencyService.Value.ShowMessage(AppResources.DirectDebitDoneAlertBody, AppResources.DirectDebitDoneAlertTitle, AppResources.OkButton);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
