/*
 * Refreshes the service's cached payment details, direct debit details and payment options through
 * the lazily created date service, using keys looked up from ResourceStrings. The two details
 * refreshes return early when HasPendingChangesAsync reports nothing pending. Otherwise they store
 * the fetched value and send a HomeItemsChangedMessage only if it differs from the cached one and
 * the token was not cancelled. The options refresh always fetches, passes a 30-second span and
 * updates its cache without sending a message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed partial class PaymentArrearsService : CoverMembershipService, IDisposable
    {
        public async Task RefreshPaymentDetailsAsync(CancellationToken cancellationToken)
        {
            if (!await this.HasPendingChangesAsync())
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();

            var details = await this.lazyDateService.Value.GetAsync<PaymentDetails3>(ResourceStrings.GetString(33186), this.GetCurrentPaymentDetailsAsync2, cancellationToken);

            // A null cache counts as changed only for a non-null result; for example, a null cache
            // and a null fetch leave the cache as it is and send nothing.
            var changed = this.cachedPaymentDetails != null
                ? !this.cachedPaymentDetails.Equals(details)
                : details != null;

            // Checked again after the await, so a refresh cancelled during the fetch neither
            // overwrites the cache nor notifies listeners.
            if (!cancellationToken.IsCancellationRequested && changed)
            {
                this.cachedPaymentDetails = details;
                this.lazyMessenger.Value.Send(new HomeItemsChangedMessage(this));
            }
        }

        public async Task RefreshDirectDebitDetailsAsync(CancellationToken cancellationToken)
        {
            if (!await this.HasPendingChangesAsync())
            {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();

            var details = await this.lazyDateService.Value.GetAsync<PaymentDetails2>(ResourceStrings.GetString(33086), this.GetCurrentDirectDebitDetailsAsync2, cancellationToken);

            var changed = this.arrearsInfo != null
                ? !this.arrearsInfo.Equals(details)
                : details != null;

            if (!cancellationToken.IsCancellationRequested && changed)
            {
                this.arrearsInfo = details;
                this.lazyMessenger.Value.Send(new HomeItemsChangedMessage(this));
            }
        }

        public async Task RefreshPaymentOptionsAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var options = await this.lazyDateService.Value.GetAsync<ScheduledPaymentAmount[]>(ResourceStrings.GetString(33289), this.GetPaymentOptionsAsync, TimeSpan.FromSeconds(30), cancellationToken);

            // The != true test treats a null cache as changed, so the first fetched result is
            // stored.
            if (!cancellationToken.IsCancellationRequested && this.cachedFrequencyDetails?.Equals(options) != true)
            {
                this.cachedFrequencyDetails = options;
            }
        }

        public async Task WaitForPendingLoadAsync()
        {
            // Taking the lock and releasing it at once returns only after any current holder has
            // let it go.
            await this.loadLock.WaitAsync();
            this.loadLock.Release();
        }
    }
}
