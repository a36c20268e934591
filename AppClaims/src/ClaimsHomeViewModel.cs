/*
 * Keeps the claims tile on the home screen up to date: whether it shows, its title and
 * description, and its pending-claims text. The constructor registers a ClaimsUpdatedMessage
 * handler, and UnregisterMessage removes it again. Each refresh goes through UpdateDetailsAsync,
 * which cancels the previous refresh, waits on a one-slot lock, and reads the cover and
 * permissions from the data service. A cached pending count is fetched from the statistics service
 * only while it is unset; a message overwrites it and starts a new refresh. GetStatisticsText
 * turns the cached count into the tile's sub text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed class ClaimsHomeViewModel : HomeScreenViewModelBase, AlertingItem
    {
        private readonly Lazy<IClaimsStatisticsService> claimsStatisticsService;
        private readonly Lazy<Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger> messenger;
        /// <summary>
        /// Only one refresh may change the tile at a time. The slot is released in the finally
        /// block, and only when WaitAsync actually acquired it.
        /// </summary>
        private readonly SemaphoreSlim updateLock = new SemaphoreSlim(1);
        /// <summary>
        /// Null means the count is unknown, so the next refresh calls the statistics service. Zero
        /// is a known count and is not fetched again.
        /// </summary>
        private int? pendingClaimsCount;
        /// <summary>
        /// Replaced on every refresh. Cancelling the old source stops a refresh that is still
        /// waiting for the lock or awaiting statistics at its next check.
        /// </summary>
        private CancellationTokenSource updateCancellation;
        /// <summary>
        /// This one instance is what HomeScreenItem returns, and refreshes change its properties in
        /// place.
        /// </summary>
        private readonly HomeScreenItem homeScreenItem = new HomeScreenItem(Bravavel.Mobile.MyBravavel.Core.Model.HomeScreenItemType.Standard)
        {
            Title = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuOshcClaimTitle,
            TileIcon = HomeScreenIcon.Claims,
            OrderSequence = HomeScreenOrder.Claims,
        };

        public ClaimsHomeViewModel(
            Lazy<MembershipService> membershipService,
            Lazy<INavigationService> navigationService,
            Lazy<IClaimsStatisticsService> claimsStatisticsService,
            Lazy<Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger> messenger,
            Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService> loggingService)
            : base(membershipService, navigationService, messenger, loggingService)
        {
            this.claimsStatisticsService = claimsStatisticsService;
            this.messenger = messenger;
            this.RegisterEventHandling();
            this.StartInitialization();
        }

        protected override string PrimaryNavigationPath => ResourceStrings.GetString(16016);

        /// <summary>
        /// Gets the home screen item for claims.
        /// </summary>
        public override HomeScreenItem HomeScreenItem => this.homeScreenItem;

        protected override async System.Threading.Tasks.Task UpdateDetailsAsync()
        {
            // Cancel any ongoing update attempts.
            this.updateCancellation?.Cancel();

            // Assign new cancellation token source and store the token.
            this.updateCancellation = new CancellationTokenSource();
            var cancellationToken = this.updateCancellation.Token;
            // WaitAsync can throw on cancellation before it takes the slot. Releasing in that case
            // would leave the semaphore with an extra slot, so the release depends on this flag.
            var lockTaken = false;

            try
            {
                // Obtain lock to prevent other update attempts.
                await this.updateLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                lockTaken = true;

                // Cancel immediately if a cancellation request is made before we
                // proceed with the update.
                cancellationToken.ThrowIfCancellationRequested();

                // Retrieve current selected cover.
                var currentCover = this.LazyDataService.Value?.Membership?.Cover;
                var hasAccessClaimsPermission = this.LazyDataService.Value?.Permissions
                    .HasFlag(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.SecurityPermissions.AccessClaims) ?? false;

                // With no cover, or without the AccessClaims flag, the tile is hidden. A null data
                // service or membership counts as missing.
                if (currentCover is null || !hasAccessClaimsPermission)
                {
                    this.IsVisible = false;
                    return;
                }

                var isHospitalOnly = MembershipExtensions.IsHospitalOnlyCover(currentCover);
                // An overseas cover with no ancillary product shows the fixed OSHC title and
                // subtitle with blank sub text. It returns before any statistics call.
                var isOverseasWithoutExtras = MembershipExtensions.IsOverseasCover(currentCover) &&
                    currentCover.ProductDetailsForCover?.AncillaryProduct == null;
                if (isOverseasWithoutExtras)
                {
                    this.HomeScreenItem.Title = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuOshcClaimTitle;
                    this.HomeScreenItem.Description = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuOshcClaimSubtitle;
                    this.HomeScreenItem.SubValue = string.Empty;
                    this.HomeScreenItem.SubText = string.Empty;
                    this.IsVisible = true;
                    return;
                }

                // Update claims statistics if local records are not available.
                if ((this.pendingClaimsCount is null))
                {
                    // Request for statistics.
                    var statistics = await this.claimsStatisticsService.Value
                        .GetStatisticsAsync()
                        .ConfigureAwait(false);

                    // Cancel immediately if a cancellation request is made.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Update local records with latest statistics.
                    this.pendingClaimsCount = statistics?.PendingClaimsCount;
                }

                this.HomeScreenItem.Title = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuClaimsTitle;
                this.HomeScreenItem.Description = isHospitalOnly
                    ? Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuHospitalOnlyClaimsSubtitle
                    : Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuClaimsSubtitle;

                var localRecordsCount = this.pendingClaimsCount;

                // Clear sub value.
                this.HomeScreenItem.SubValue = string.Empty;

                // Update sub text.
                this.HomeScreenItem.SubText = this.GetStatisticsText();

                // Hide badge if there are no pending claims.
                // This flag is set on every refresh, so a later refresh with pending claims
                // shows the sub information again.
                this.HomeScreenItem.HideSubInformation = localRecordsCount is null or 0;

                // Show the home screen item.
                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
                // Cancel update if an operation has been cancelled.
            }
            catch (Exception exception)
            {
                // Log handled exception.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exception)
                    .ConfigureAwait(false);
            }
            finally
            {
                // Release lock so other attempts can proceed.
                if (lockTaken)
                {
                    this.updateLock.Release();
                }
            }
        }

        private string GetStatisticsText()
        {
            // A null or 0 count gives an empty string, so the tile shows no count text.
            var hasLocalRecords = this.pendingClaimsCount is not (null or 0);
            string pendingText;

            if (!hasLocalRecords)
            {
                return string.Empty;
            }

            // For example, a count of 3 gives "3", then resource string 16140, then the plural
            // label. A count of 1 falls through to the singular label below.
            if (this.pendingClaimsCount > 1)
            {
                pendingText = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuClaimsLabel;
                return this.pendingClaimsCount + ResourceStrings.GetString(16140) + pendingText;
            }

            pendingText = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.MainMenuPendingClaimSingularLabel;
            return this.pendingClaimsCount.ToString() + ResourceStrings.GetString(16140) + pendingText;
        }

        /// <inheritdoc />
        protected override void UnregisterMessage()
        {
            // The base registrations are removed first, then this class's own messenger
            // registration.
            base.UnregisterMessage();

            // Prevent memory leaks by unregistering from shared messenger.
            this.messenger.Value
                .Unregister<ClaimsUpdatedMessage>(this);
        }

        private void RegisterEventHandling()
        {
            this.messenger.Value
                .Register<ClaimsUpdatedMessage>(
                    this,
                    (recipient, message) =>
                    {
                        // Storing the message's count first makes the refresh below skip the
                        // statistics service. The refresh is queued on the thread pool and not
                        // awaited, so this handler returns at once.
                        this.pendingClaimsCount = message.ClaimsSummary.PendingClaimsCount;
                        Task.Run(() => this.UpdateDetailsAsync()).ConfigureAwait(false);
                    });
        }
    }
}
