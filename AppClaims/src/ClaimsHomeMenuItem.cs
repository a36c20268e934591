/*
 * Keeps the claims card on the home screen up to date. The card is hidden when the member has no
 * cover or lacks the claims permission. Overseas cover without an ancillary product gets its own
 * title and subtitle. Other cover gets the claims title and a pending-claims line. The constructor
 * registers for DestinationHolder messages and starts a background refresh, and each message
 * stores the new pending count and refreshes again. Refreshes run one at a time behind a
 * semaphore, and each new refresh cancels the token of the one before it.
 */
using CommunityToolkit.Mvvm.Messaging;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Controller for Claims Card in Home Scroll View
    /// </summary>
    internal sealed class ClaimsHomeMenuItem : HomeItemViewModelBase, IHomeViewModel
    {
        private readonly Lazy<IStatisticsService> statisticsService;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Null means the count is not yet known. It is set by a message or by the first statistics
        /// fetch, then reused by later refreshes.
        /// </summary>
        private int? pendingClaimsCount;
        private CancellationTokenSource cancelTokenSource;
        /// <summary>
        /// The initial count of one lets only one refresh body run at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// A single instance is changed in place by each refresh and returned by HomeScreenItem.
        /// </summary>
        private readonly HomeScreenItem homeScreeItem = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Icon = ScreenKind.Profile,
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimsHomeMenuItem"/> class.
        /// </summary>
        /// <param name="membershipSession">The membership session.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="statisticsService">Statistics service.</param>
        /// <param name="messenger">Messenger.</param>
        /// <param name="errorHandlerService">The error handler service.</param>
        public ClaimsHomeMenuItem(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IStatisticsService> statisticsService,
            Lazy<IMessenger> messenger,
            Lazy<IExceptionLogger> errorHandlerService)
        : base(membershipSession, navigationService, messenger, errorHandlerService)
        {
            this.statisticsService = statisticsService;
            this.messenger = messenger;
            this.InitialiseEvents();
        }

        /// <inheritdoc/>
        protected override string PrimaryNavigationPath => "//claims/claims";

        /// <summary>
        /// Home Screen Item
        /// </summary>
        public override HomeScreenItem HomeScreenItem => this.homeScreeItem;

        /// <summary>
        /// Update Claims Details on Card
        /// </summary>
        /// <returns>A task.</returns>
        protected override async Task UpdateDetailsAsync()
        {
            // Create a new token source and send it on the semaphore call to simulate a timeout.
            // This way multiple calls for the home scroll view will eventually timeout.
            this.cancelTokenSource?.Cancel();
            // A refresh still waiting on the semaphore with the old token throws
            // OperationCanceledException and exits quietly. A refresh already holding the
            // semaphore stops only at the cancellation check after reading the session.
            this.cancelTokenSource = new CancellationTokenSource();
            CancellationToken cancelToken = this.cancelTokenSource.Token;

            // The semaphore is released only if the wait succeeded, so a cancelled wait never
            // raises the count above one.
            bool semaphoreAcquired = false;
            try
            {
                await this.semaphore.WaitAsync(cancelToken);
                semaphoreAcquired = true;

                IMembershipSession membershipSession = this.lazyDataService.Value;
                PolicyDetails cover = membershipSession?.Membership?.Cover;
                bool canAccessClaims = this.lazyDataService.Value?.Permissions.HasFlag(SecurityPermissions.AccessClaims) ?? false;
                cancelToken.ThrowIfCancellationRequested();

                // For example, a member with cover but without AccessClaims gets a hidden card.
                if (cover == null || canAccessClaims == false)
                {
                    this.IsVisible = false;
                    return;
                }

                bool isHospitalOnlyCover = cover.IsHospitalOnlyCover();
                // This branch makes no statistics call and clears both sub lines.
                if (cover.IsOverseasCover() && cover.ProductDetailsForCover?.AncillaryProduct == null)
                {
                    this.HomeScreenItem.Title = AppResources.MainMenuOshcClaimTitle;
                    this.HomeScreenItem.Description = AppResources.MainMenuOshcClaimSubtitle;
                    this.HomeScreenItem.SubText = string.Empty;
                    this.HomeScreenItem.SubValue = string.Empty;
                }
                else
                {
                    // The count is fetched only once. If the response is null the count stays
                    // null, so the next refresh fetches again.
                    if (!this.pendingClaimsCount.HasValue)
                    {
                        var claimResponse = await this.statisticsService.Value.GetStatisticsAsync();
                        this.pendingClaimsCount = claimResponse?.PendingClaimsCount;
                    }

                    this.HomeScreenItem.Title = AppResources.MainMenuClaimsTitle;
                    this.HomeScreenItem.Description = isHospitalOnlyCover
                        ? AppResources.MainMenuHospitalOnlyClaimsSubtitle
                        : AppResources.MainMenuClaimsSubtitle;
                    this.HomeScreenItem.SubText = this.GetClaimsPendingCountText();
                    this.HomeScreenItem.SubValue = string.Empty;
                    // The sub line is hidden for an unknown or zero count, matching the empty text
                    // from GetClaimsPendingCountText.
                    this.HomeScreenItem.HideSubInformation = this.pendingClaimsCount is null or 0;
                }

                // This is reached only when the card was filled in. After a cancellation or a
                // logged exception, the visibility is left as it was.
                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
                // If the operation was cancelled, do nothing, but do not retrieve the membership
            }
            catch (Exception ex)
            {
                // Log the exception error
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    this.semaphore.Release();
                }
            }
        }

        /// <inheritdoc/>
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // This stops count messages from starting refreshes once the item is unregistered.
            this.messenger.Value.Unregister<DestinationHolder>(this);
        }

        private void InitialiseEvents()
        {
            void OnClaimPendingCountChanged(object recipient, DestinationHolder message)
            {
                // The count from the message replaces the cached one, so the refresh that follows
                // skips the statistics call unless this count is null.
                this.pendingClaimsCount = message.Destination.PendingClaimsCount;

                // The refresh runs in the background, and the handler does not wait for it.
                _ = Task.Run(this.UpdateDetailsAsync).ConfigureAwait(false);
            }

            this.messenger.Value.Register<DestinationHolder>(this, (r, m) => OnClaimPendingCountChanged(r, m));
            _ = Task.Run(this.UpdateDetailsAsync).ConfigureAwait(false);
        }

        private string GetClaimsPendingCountText()
        {
            if (this.pendingClaimsCount is null or 0)
            {
                return string.Empty;
            }

            // For example, a count of 3 gives "3 " followed by MainMenuClaimsLabel, and a count of
            // 1 uses the singular label.
            return this.pendingClaimsCount > 1
                ? $"{this.pendingClaimsCount} {AppResources.MainMenuClaimsLabel}"
                : $"{this.pendingClaimsCount} {AppResources.MainMenuPendingClaimSingularLabel}";
        }
    }
}
