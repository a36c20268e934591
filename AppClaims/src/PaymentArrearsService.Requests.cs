/*
 * Sends a membership's payment requests to a lazily resolved payment API and returns cached
 * frequency details. Several request methods first cancel the token source left by their previous
 * call and then install a new one, so only the latest call of each kind holds a live token.
 * Refreshing the cache runs frequency loading and arrears refresh at the same time. The locked
 * refresh path then clears arrears once both have finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    /// <summary>
    /// PaymentArrearsService.
    /// </summary>
    internal sealed partial class PaymentArrearsService : CoverMembershipService, IDisposable
    {
        /// <inheritdoc/>
        public async Task<ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync(
            CancellationToken cancelToken)
        {
            // Cancelling the earlier source signals any reload still running from a prior call.
            // The old source is then replaced, not disposed, and the cancelToken parameter is not
            // used.
            if (this.cancelPaymentDetails != null)
            {
                this.cancelPaymentDetails.Cancel();
            }

            this.cancelPaymentDetails = new CancellationTokenSource();

            // A cancelled reload is swallowed, so the caller still gets whatever frequency details
            // are cached, which may be stale or null.
            try
            {
                await this.ReloadPaymentsAsync(this.cancelPaymentDetails.Token);
            }
            catch (OperationCanceledException)
            {
            }

            return this.cachedFrequencyDetails;
        }

        /// <inheritdoc/>
        public async Task<StatusResponse[]> GetPendingSinglePaymentTransactionsAsync()
        {
            var membershipId = this.lazyProfileService.Value.MembershipId;
            // Without a membership id the method returns null rather than an empty array, so
            // callers must check for null.
            if (!membershipId.HasValue)
            {
                return null;
            }

            // CancellationToken.None means none of the service's token sources can cancel this
            // request.
            return await this.paymentApi.Value.GetPendingSinglePaymentTransactionsAsync(
                membershipId.Value,
                CancellationToken.None);
        }

        /// <inheritdoc/>
        public async Task<PaymentResponse> ProcessDirectDebitDetailsAsync(
            long membershipId,
            decimal amount,
            DateTime paymentDate,
            BankAccountDetails bankAccount,
            int? organisationId,
            int? paymentCardId,
            PaymentFrequencyType paymentFrequency,
            DateTime scheduledStartDate)
        {
            CancellationToken cancelToken;

            // A new direct-debit call cancels any earlier one still in flight before its own token
            // is created.
            if (this.cancelDirectDebitProcessing != null)
            {
                this.cancelDirectDebitProcessing.Cancel();
            }

            this.cancelDirectDebitProcessing = new CancellationTokenSource();
            cancelToken = this.cancelDirectDebitProcessing.Token;

            // The schedule holds bank account, membership, organisation, card, frequency and start
            // date.
            var requestModel = new DirectDebitSchedule
            {
                BankAccount = bankAccount,
                MembershipId = membershipId,
                OrganisationId = organisationId,
                PaymentCardId = paymentCardId,
                PaymentFrequency = paymentFrequency,
                ScheduledStartDate = scheduledStartDate,
            };

            return await this.paymentApi.Value.ProcessDirectDebitDetailsAsync(requestModel, cancelToken);
        }

        /// <inheritdoc/>
        public async Task<PaymentStatusResponse> ProcessOneOffPaymentAsync(
            long membershipId,
            decimal amount,
            DateTime paymentDate,
            BankAccountDetails bankAccount,
            int? organisationId,
            int? paymentCardId)
        {
            CancellationToken cancelToken;

            // The same cancel-then-replace pattern as direct-debit processing, with its own token
            // source.
            if (this.cancelOneOffPayment != null)
            {
                this.cancelOneOffPayment.Cancel();
            }

            this.cancelOneOffPayment = new CancellationTokenSource();
            cancelToken = this.cancelOneOffPayment.Token;

            // Unlike the schedule request, the one-off payment includes the amount and the payment
            // date.
            var requestModel = new DirectDebitPayment
            {
                MembershipId = membershipId,
                Amount = amount,
                PaymentDate = paymentDate,
                BankAccount = bankAccount,
                OrganisationId = organisationId,
                PaymentCardId = paymentCardId,
            };

            return await this.paymentApi.Value.ProcessOneOffPaymentAsync(requestModel, cancelToken);
        }

        /// <inheritdoc/>
        public async Task ExpirePaymentsInfoCacheAsync()
        {
            // Both loads run at the same time on the shared feature and arrears tokens. The
            // returned task faults if either one faults.
            await Task.WhenAll(
              this.LoadPaymentFrequenciesAsync(this.cancelPaymentFeature.Token),
              this.RefreshArrearsAsync(this.arrearsCts.Token)
            );
        }

        private async Task<bool> IsPaymentFeatureOnAsync2()
        {
            // Checks one card feature flag through the customer service, passing true as the
            // second argument.
            return await this.lazyCustomerService.Value.IsFeatureOnAsync(CardFeature.Flag128, true);
        }

        private async void Initialise()
        {
            // Because this method is async void, the caller cannot await the token reset or
            // observe its exceptions.
            await this.CancelAndResetTokens();
        }

        private async Task RefreshPaymentsInfoCacheAsync()
        {
            try
            {
                // The lock allows only one refresh at a time, and within it arrears are cleared
                // only after both loads have finished.
                await this.loadLock.WaitAsync();

                await this.ExpirePaymentsInfoCacheAsync();
                await this.ClearArrearsAsync();
            }
            finally
            {
                this.loadLock.Release();
            }
        }

        private async Task ReloadPaymentsAsync(CancellationToken cancellationToken)
        {
            try
            {
                await this.ClearArrearsAsync();
            }
            finally
            {
                this.loadLock.Release();
            }
        }
    }
}
