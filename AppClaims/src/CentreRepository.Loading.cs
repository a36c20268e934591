namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.Messaging;
    using Bravavel.Mobile.GarvaRel.Api.Clients.VoltMXApi.Interfaces;
    using Bravavel.Mobile.GarvaRel.BusinessManagers.Interfaces;
    using Bravavel.Mobile.GarvaRel.Core.Common.Helpers.Report;
    using Bravavel.Mobile.GarvaRel.Core.Monitoring.Interfaces;
    using Bravavel.Mobile.GarvaRel.Core.Networking.Errors;
    using Bravavel.Mobile.GarvaRel.Core.Networking.Exceptions;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Bravavel.Mobile.GarvaRel.Core.Providers.Payment.Interfaces;
    using Bravavel.Mobile.GarvaRel.Core.Shared.Messages.NotificationCenter;
    using Bravavel.Mobile.GarvaRel.Core.Shared.Providers.Busy.Interfaces;
    using Bravavel.Mobile.GarvaRel.Core.Shared.Providers.Settings.Interfaces;
    using Bravavel.Mobile.GarvaRel.Core.Shared.Services.Payments.Interfaces;
    using Bravavel.Mobile.GarvaRel.Droid.Helpers;

    /// <summary>
    /// Class CentreRepository.
    /// </summary>
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        /// <summary>
        /// The setting values for date selector.
        /// </summary>
        /// <param name="firstDayOfNextMonth">The first day of next month.</param>
        /// <param name="desiredDate">The desired date.</param>
        /// <param name="currentDirectDebitDueDate">The current direct debit due date.</param>
        /// <param name="e">The <see cref="DatePickerState"/> instance containing the event data.</param>
        private void SetDateBounds(DateTime? firstDayOfNextMonth, DateTime desiredDate, DateTime? currentDirectDebitDueDate, DatePickerState e)
        {
            // A current due date on or after the desired date is preselected first; the range
            // checks below may still replace it.
            if (currentDirectDebitDueDate != null && currentDirectDebitDueDate >= desiredDate)
            {
                e.SelectedDate = currentDirectDebitDueDate.Value.Date;
            }

            // When the first of next month is later than the desired date it becomes the earliest
            // pickable day, e.g. desired 20 March gives a minimum of 1 April.
            if (firstDayOfNextMonth != null && firstDayOfNextMonth > desiredDate)
            {
                e.MinimumDate = firstDayOfNextMonth.Value.Date;
                // A current due date earlier than the new minimum would fall outside the allowed
                // range, so the selection moves up to the minimum.
                if (firstDayOfNextMonth != null && currentDirectDebitDueDate is not null && firstDayOfNextMonth > currentDirectDebitDueDate)
                {
                    e.SelectedDate = firstDayOfNextMonth.Value.Date;
                }
            }
            else if (firstDayOfNextMonth is not null && firstDayOfNextMonth == desiredDate && currentDirectDebitDueDate is not null && currentDirectDebitDueDate == desiredDate)
            {
                // When all three dates coincide, the desired date itself stays pickable.
                e.MinimumDate = desiredDate;
            }
            else if (firstDayOfNextMonth is not null && firstDayOfNextMonth < desiredDate)
            {
                // When the first of next month is already behind the desired date, the earliest
                // choice is the day after it, e.g. desired 5 April gives 6 April.
                e.MinimumDate = desiredDate.AddDays(1);
            }
        }

        /// <summary>
        /// Gets the setting values for date selector.
        /// </summary>
        /// <param name="firstDayOfNextMonth">The first day of next month.</param>
        /// <param name="minimumDate">The minimum date.</param>
        /// <param name="currentDirectDebitDueDate">The current direct debit due date.</param>
        /// <param name="e">The e.</param>
        private static void ApplyDateRange(DateTime? firstDayOfNextMonth, DateTime minimumDate, DateTime? currentDirectDebitDueDate, DatePickerState e)
        {
            if (firstDayOfNextMonth != null && firstDayOfNextMonth < minimumDate && currentDirectDebitDueDate != null && minimumDate <= currentDirectDebitDueDate)
            {
                // Only when the first of next month has already passed minimumDate and the current
                // due date is on or after minimumDate; selection and minimum both move to the day
                // after minimumDate, e.g. minimumDate 10 March gives 11 March.
                e.SelectedDate = e.MinimumDate = minimumDate.AddDays(1);
            }
            else if (firstDayOfNextMonth != null)
            {
                // Reached whenever the first branch fails and firstDayOfNextMonth has a value;
                // both the selected and minimum dates then become the first of next month.
                e.SelectedDate = e.MinimumDate = firstDayOfNextMonth.Value.Date;
            }
        }

        /// <summary>
        /// Expire Payment info cache.
        /// </summary>
        /// <returns>Returns Task.</returns>
        public async Task ExpirePaymentsInfoCacheAsync()
        {
            // Each pending request is cancelled before its source is replaced, so responses to
            // outdated requests are not applied after the reset.
            if (this.bankCancelSource != null)
            {
                this.bankCancelSource.Cancel();
            }

            this.bankCancelSource = new();
            if (this.arrearsCancelSource != null)
            {
                this.arrearsCancelSource.Cancel();
            }

            this.arrearsCancelSource = new();
            if (this.cancelPendingTransactions != null)
            {
                this.cancelPendingTransactions.Cancel();
            }

            this.cancelPendingTransactions = new();
            if (this.cancelPaymentFeatureCheck != null)
            {
                this.cancelPaymentFeatureCheck.Cancel();
            }

            this.cancelPaymentFeatureCheck = new();
            // Clearing both cached values makes the next read fetch fresh account and option
            // details.
            this.currentAccount = default;
            this.currentOption = default;
        }

        /// <summary>
        /// Gets the payment bank details.
        /// </summary>
        /// <param name="customerLifePersonNumber">The customer life person number.</param>
        /// <returns>Payment Bank Details.</returns>
        public async Task<string> GetPaymentBankDetailsAsync(string customerLifePersonNumber)
        {
            return await this.GetBankNameAsync(customerLifePersonNumber);
        }

        /// <summary>
        /// Gets the arrears details asynchronous.
        /// </summary>
        /// <param name="membershipId">The membership identifier.</param>
        /// <returns>Task&lt;AccountBalance&gt;.</returns>
        public async Task<AccountBalance> GetArrearsDetailsAsync(string membershipId = null)
        {
            // A null membership id is passed through unchanged to the API call.
            var machine = new ArrearsDetailsStateMachine { Owner = this, ArrearsUptoDate = membershipId, State = -1, Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<AccountBalance>.Create() };
            machine.Builder.Start(ref machine);
            AccountBalance arrearsResponse = await machine.Builder.Task;
            return arrearsResponse;
        }

        /// <summary>
        /// Cancels the pending requests and clears the cached payment details.
        /// </summary>
        /// <returns>A Task.</returns>
        private Task ResetCancellationSources()
        {
            // Same steps as ExpirePaymentsInfoCacheAsync; the two must stay in step so every reset
            // cancels the same four sources and clears the same cache.
            if (this.bankCancelSource != null)
            {
                this.bankCancelSource.Cancel();
            }

            this.bankCancelSource = new();
            if (this.arrearsCancelSource != null)
            {
                this.arrearsCancelSource.Cancel();
            }

            this.arrearsCancelSource = new();
            if (this.cancelPendingTransactions != null)
            {
                this.cancelPendingTransactions.Cancel();
            }

            this.cancelPendingTransactions = new();
            if (this.cancelPaymentFeatureCheck != null)
            {
                this.cancelPaymentFeatureCheck.Cancel();
            }

            this.cancelPaymentFeatureCheck = new();
            this.currentAccount = default;
            this.currentOption = default;
            // Runs synchronously; the Task return only lets callers await it alongside the other
            // loaders.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reloads the payment information.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task ReloadPaymentsAsync()
        {
            // The reset comes first so a request begun before the reload cannot overwrite the
            // freshly loaded account.
            await this.ResetCancellationSources();
            await this.LoadAccountAsync();
        }

        /// <summary>
        /// Clears the cached payment option and loads it again.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A Task.</returns>
        private async Task RefreshOptionsAsync(CancellationToken cancellationToken)
        {
            this.currentOption = default;
            await this.LoadPaymentOptionsAsync(cancellationToken);
        }

        /// <summary>
        /// Loads the payment option.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A Task.</returns>
        private async Task LoadPaymentOptionsAsync(CancellationToken cancellationToken)
        {
            // Overwrites the cached option without taking the gate; LoadFrequencyAsync is the
            // gated path.
            this.currentOption = await this.UpdateCogAndPaymentMethodAsync(cancellationToken);
        }

        /// <summary>
        /// Clears the selected payment option.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task ClearSelectionAsync()
        {
            // Takes the same gate as LoadFrequencyAsync so clearing cannot interleave with an
            // option load in progress.
            await this.gate.WaitAsync();
            try
            {
                this.currentOption = default;
            }
            finally
            {
                this.gate.Release();
            }
        }

        /// <summary>
        /// Loads the current account payment details.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task LoadAccountAsync()
        {
            this.currentAccount = await this.GetCurrentPaymentDetailsWithTokenAsync(CancellationToken.None);
        }

        /// <summary>
        /// Loads the payment option while holding the load gate.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A Task.</returns>
        private async Task LoadFrequencyAsync(CancellationToken cancellationToken)
        {
            // Waiting on the gate observes the token, so a cancelled caller never enters and never
            // releases.
            await this.gate.WaitAsync(cancellationToken);
            try
            {
                await this.LoadPaymentOptionsAsync(cancellationToken);
            }
            finally
            {
                // Released in finally so a failed or cancelled load does not leave the gate held.
                this.gate.Release();
            }
        }

        /// <summary>
        /// Gets the scheduled payment amounts.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A Task.</returns>
        private async Task<ScheduledPaymentAmount[]> GetPaymentRecordsAsync(CancellationToken cancellationToken)
        {
            var balances = await this.GetPaymentFrequencyAsync(cancellationToken);
            return balances;
        }

        /// <summary>
        /// Waits for the account details.
        /// </summary>
        /// <param name="cs">The cs.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Returns Task.</returns>
        private async Task<PaymentDetails3> WaitForAccountAsync(TaskCompletionSource<PaymentDetails3> cs, CancellationToken cancellationToken)
        {
            // A cancelled token completes the waiting task as cancelled; TrySetCanceled leaves an
            // already completed result untouched.
            cancellationToken.Register(() => cs.TrySetCanceled(), useSynchronizationContext: false);
            return await cs.Task;
        }

        /// <summary>
        /// Waits for the payment option details.
        /// </summary>
        /// <param name="cs">The cs.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Returns Task.</returns>
        private async Task<PaymentDetails2> WaitForOptionAsync(TaskCompletionSource<PaymentDetails2> cs, CancellationToken cancellationToken)
        {
            cancellationToken.Register(() => cs.TrySetCanceled(), useSynchronizationContext: false);
            return await cs.Task;
        }

        /// <summary>
        /// Clears the selection and reloads the payment information.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task SyncPaymentsAsync()
        {
            // The selection is cleared under the gate before the reload starts.
            await this.ClearSelectionAsync();
            await this.ReloadPaymentsAsync();
        }

        /// <summary>
        /// Checks whether a payment is pending.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        private async Task<bool> IsPaymentPendingAsync()
        {
            // Resets the sources and clears the cache; the result is always false.
            await this.ResetCancellationSources();
            return false;
        }

        /// <summary>
        /// On membership state change handler.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="message">The message.</param>
        private void OnPaymentChanged(object recipient, MembershipState message)
        {
            // Only a change to an active membership triggers a reload, run off the messenger's
            // calling thread.
            if (message.IsActive)
            {
                _ = Task.Run(this.ReloadPaymentsAsync);
            }
        }

        /// <summary>
        /// On the payment updated message handler.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="message">The message.</param>
        private async void OnPaymentUpdated(object recipient, PlainWrapper message)
        {
            // async void so it fits the messenger handler signature; any exception here is not
            // returned to the sender.
            await this.ExpirePaymentsInfoCacheAsync();
        }

        /// <summary>
        /// Removes the message registrations and releases the gate.
        /// </summary>
        private void ReleaseResources()
        {
            // Both registrations are removed before the gate is disposed so no handler runs
            // against a disposed gate.
            this.messenger.Value.Unregister<MembershipState>(this);
            this.messenger.Value.Unregister<PlainWrapper>(this);
            this.gate.Dispose();
        }

        /// <summary>
        /// Gets the frequency options.
        /// </summary>
        /// <returns>PaymentFrequencyType[].</returns>
        private PaymentFrequencyType[] GetPaymentFrequencies()
        {
            // Every enum value is listed except Unknown and Weekly, so values added to the enum
            // later appear automatically.
            var values = Enum.GetValues(typeof(PaymentFrequencyType)).Cast<PaymentFrequencyType>().ToList();
            values.Remove(PaymentFrequencyType.Unknown);
            values.Remove(PaymentFrequencyType.Weekly);
            values.Remove(PaymentFrequencyType.Individual);
            return values.ToArray();
        }
    }
}
