/*
 * Runs the home screen's background loading steps: deciding whether to open the card-preference
 * page, filling the digital membership card fields, and choosing which arrears or notice banner to
 * show. Each step is guarded differently. LoadAsync cancels any earlier run through a shared token
 * source, while card setup and banner refresh each hold their own semaphore so that overlapping
 * calls run one at a time. Cancellation is swallowed, and a failed payment lookup is logged rather
 * than rethrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        /// <summary>
        /// Open the secondary page when a card preference should be requested.
        /// </summary>
        private async Task LoadAsync()
        {
            // Cancelling the previous source stops an earlier run at its next token check, so only
            // the newest call can navigate.
            this.loadCancellation2?.Cancel();
            this.loadCancellation2 = new CancellationTokenSource();
            var token = this.loadCancellation2.Token;

            try
            {
                var shouldRequest = await this.BannerServiceLazy.Value.ShouldRequestCardPreferenceAsync();
                // Rechecked after the await because the service call itself is not given the
                // token.
                token.ThrowIfCancellationRequested();
                if (!shouldRequest)
                {
                    return;
                }

                // Short pause before the readiness check; a newer LoadAsync call cancels it here.
                await Task.Delay(100, token);
                token.ThrowIfCancellationRequested();

                if (!await this.CoverStartLazy.Value.IsReadyAsync())
                {
                    return;
                }

                // Navigation touches the UI, so it is marshalled to the main thread.
                await this.MessageHubLazy.Value.InvokeOnMainThreadAsync(this.NavigateToSecondaryPage);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Load digital membership card information.
        /// </summary>
        private async Task InitialiseAsync(DigitalCard3 membership)
        {
            // Returns before taking the lock, so a card without a membership id changes nothing.
            if (membership == null || !membership.MembershipId.HasValue)
            {
                return;
            }

            try
            {
                await this.productLock.WaitAsync();

                // The number and covered members are stored even when the card ends up hidden
                // below.
                this.DigitalCardNumber = membership.CardNumber;
                this.DigitalCardMembersCovered = membership.Suffixes;

                var isDigitalCardEnabled = await this.BannerServiceLazy.Value.IsDigitalCardFeatureOnAsync();
                // The card is hidden when the membership has no cover or the feature flag is off;
                // DigitalMembershipCard then keeps its previous value.
                if (this.CoverStartLazy.Value.Membership?.Cover == null || isDigitalCardEnabled is false)
                {
                    this.ShowDigitalCard = false;
                    return;
                }

                this.DigitalMembershipCard = membership;

                var isAdded = await this.BannerServiceLazy.Value.IsDigitalCardInstalledAsync();
                this.IsPassAdded = isAdded;
                this.ShowDigitalCard = true;
            }
            finally
            {
                // The lock is released on every exit, including the early return.
                this.productLock.Release();
            }
        }

        /// <summary>
        /// Load the arrears banner and pending notices.
        /// </summary>
        private async Task RefreshCoverAsync(bool isForced)
        {
            try
            {
                await this.extrasLock.WaitAsync();

                // A forced refresh skips the arrears banner and goes straight to notices.
                if (this.IsInArrears && !isForced)
                {
                    if (!this.ShowPayments || !this.IsPaymentServiceToggledOn)
                    {
                        return;
                    }

                    PaymentDetails3 paymentDetails = null;
                    try
                    {
                        // Any failure other than cancellation is logged, and the banner is still
                        // built, just without a paid-to date.
                        paymentDetails = await this.OshcServiceLazy.Value.GetCurrentPaymentDetailsAsync();
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception exception)
                    {
                        await this.ExtrasServiceLazy.Value.LogHandledExceptionAsync(exception);
                        this.LogProviderSelected(exception.Message);
                    }

                    var coveredDate = paymentDetails?.DatePaidTo;

                    await this.LoadRebatesAsync();

                    var arrearsMessage = string.Format(
                        AppResources.HomeScreenArrearsCoveredMessage,
                        this.OutstandingBalanceText,
                        coveredDate == null ? string.Empty : this.PromoServiceLazy.Value.FormatDate(coveredDate.Value.Date, DateFormat2.Iso));
                    // When there are no arrears details, the banner is created with a null
                    // message.
                    var arrearsBannerMessages = BannerMessage2.CreateArrearsBanner(this.ShowPayments, this.HasArrearsDetails ? arrearsMessage : null);

                    // The first banner not yet visible is shown and ends the refresh; an arrears
                    // banner that is already visible lets the notices be checked.
                    if (!await this.IsItemVisibleAsync(arrearsBannerMessages))
                    {
                        this.BannerMessage = arrearsBannerMessages;
                        return;
                    }
                }

                var date = DateTime.Today;
                var pullBackCards = await this.ContactServiceLazy.Value.GetMessagesAsync();
                if (pullBackCards == null)
                {
                    // With no notices, the refresh ends without saving state.
                    return;
                }

                // Only notices whose hide-until date has been reached, or that have none, and
                // whose end date has not passed are offered.
                foreach (var pullBackCard in pullBackCards.Where(card => (card.StartDate is null || card.StartDate <= date) && (card.EndDate is null || card.EndDate >= date)))
                {
                    var noticeBanner = BannerMessage2.CreateFromNotice(pullBackCard);
                    if (!await this.IsItemVisibleAsync(noticeBanner))
                    {
                        this.BannerMessage = noticeBanner;
                        return;
                    }
                }

                // Reached only when no arrears or notice banner was newly shown.
                await this.SaveStateAsync(true);
            }
            finally
            {
                this.extrasLock.Release();
            }
        }
    }
}
