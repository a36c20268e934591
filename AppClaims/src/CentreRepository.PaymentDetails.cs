/*
 * Reads payment data for the configured membership through the payment API. Methods without a
 * token of their own cancel the previous request's token source before making a new one, so a
 * newer call cancels an older pending one. The two Fetch methods report each outcome both to their
 * caller and to a TaskCompletionSource that other waiters can share.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    internal sealed partial class CentreRepository : IPaymentService, IDisposable
    {
        /// <summary>
        /// Any failure faults the completion source and is rethrown, so callers of this task and
        /// waiters on the source both see it.
        /// </summary>
        private async Task<PaymentDetails2> FetchDirectDebitDetailsAsync(CancellationToken cancellationToken, TaskCompletionSource<PaymentDetails2> completionSource)
        {
            PaymentDetails2 details;
            try
            {
                details = await GetCurrentDirectDebitDetailsWithTokenAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                completionSource.TrySetException(ex);
                throw;
            }
            // Cancellation is checked after the await: details that arrive after cancel are
            // withheld from the source's waiters as OperationCanceledException, yet still returned
            // here.
            if (cancellationToken.IsCancellationRequested)
            {
                completionSource.TrySetException(new OperationCanceledException());
            }
            else
            {
                completionSource.TrySetResult(details);
            }
            return details;
        }

        /// <summary>
        /// Syncs first, then cancels any refresh still running. A cancelled refresh is swallowed,
        /// so the caller gets whatever currentAccount holds at that point.
        /// </summary>
        public async Task<PaymentDetails3> GetCurrentPaymentDetailsAsync()
        {
            await SyncPaymentsAsync();
            // The field is replaced only after the old source is cancelled, so the refresh below
            // uses the new token.
            cancelPendingTransactions?.Cancel();
            cancelPendingTransactions = new CancellationTokenSource();
            try
            {
                await RefreshOptionsAsync(cancelPendingTransactions.Token);
            }
            catch (OperationCanceledException)
            {
            }
            return currentAccount;
        }

        private async Task<PaymentDetails3> GetCurrentPaymentDetailsWithTokenAsync(CancellationToken cancellationToken)
        {
            // With no membership id this returns null without calling the API.
            long? membershipId = configurationProvider.Value.MembershipId;
            if (!membershipId.HasValue)
            {
                return null;
            }
            return await paymentApi.Value.GetCurrentPaymentDetailsAsync(membershipId.Value, cancellationToken);
        }

        /// <summary>
        /// Same pattern as the direct-debit fetch: an exception faults the source and is rethrown,
        /// and a late cancel faults the source while the details are still returned.
        /// </summary>
        private async Task<PaymentDetails3> FetchPaymentDetailsAsync(CancellationToken cancellationToken, TaskCompletionSource<PaymentDetails3> completionSource)
        {
            PaymentDetails3 details;
            try
            {
                details = await GetCurrentPaymentDetailsWithTokenAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                completionSource.TrySetException(ex);
                throw;
            }
            if (cancellationToken.IsCancellationRequested)
            {
                completionSource.TrySetException(new OperationCanceledException());
            }
            else
            {
                completionSource.TrySetResult(details);
            }
            return details;
        }

        public async Task<ScheduledPaymentAmount[]> GetPaymentFrequencyAsync(CancellationToken cancellationToken)
        {
            // Returns null, not an empty array, when no membership id is configured.
            long? membershipId = configurationProvider.Value.MembershipId;
            if (!membershipId.HasValue)
            {
                return null;
            }
            PaymentFrequencyType[] frequencies = GetPaymentFrequencies();
            PaymentFrequencyOptions options = new PaymentFrequencyOptions
            {
                MembershipId = membershipId.Value,
                PaymentFrequencies = frequencies
            };
            return await paymentApi.Value.GetPaymentFrequencyDetailsAsync(options, cancellationToken);
        }

        public async Task<string> GetBankNameAsync(string bankId)
        {
            // A new call cancels the previous bank lookup started through this same source, so
            // that lookup's task may end with cancellation.
            cancelPaymentFrequencies?.Cancel();
            cancelPaymentFrequencies = new CancellationTokenSource();
            CancellationToken cancellationToken = cancelPaymentFrequencies.Token;
            BankAccount2 account = await paymentApi.Value.GetPaymentBankDetailsAsync(bankId, cancellationToken);
            // A null account yields a null name.
            return account?.Name;
        }

        public async Task<ScheduledPaymentAmount[]> GetPaymentFrequencyDetailsAsync()
        {
            // Cancellation is swallowed, so the current paymentFrequencies value is returned even
            // when this load was superseded.
            bankCancelSource?.Cancel();
            bankCancelSource = new CancellationTokenSource();
            try
            {
                await LoadFrequencyAsync(bankCancelSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            return paymentFrequencies;
        }

        public async Task<StatusResponse[]> GetPendingSinglePaymentTransactionsAsync()
        {
            long? membershipId = configurationProvider.Value.MembershipId;
            if (!membershipId.HasValue)
            {
                return null;
            }
            // This request uses CancellationToken.None, so nothing here can cancel it.
            return await paymentApi.Value.GetPendingSinglePaymentTransactionsAsync(membershipId.Value, CancellationToken.None);
        }

        private async Task LoadAccountAndReleaseAsync()
        {
            // Expects the caller to already hold gate. The finally releases it even if
            // LoadAccountAsync throws.
            try
            {
                await LoadAccountAsync();
            }
            finally
            {
                gate.Release();
            }
        }
    }
}
