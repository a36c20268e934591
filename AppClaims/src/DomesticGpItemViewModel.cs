/*
 * A home-screen card that shows a connected-care GP item only when a feature flag is on and the
 * member is in a pilot cohort, and opens that item's portal page when tapped. The constructor
 * starts UpdateDetailsAsync on a background task, which sets visibility and picks a title from the
 * item's connected-care type. A tap runs OpenDomesticGpAsync, which logs an analytics event built
 * by GetAnalyticsProperties and then passes the item's URL to OnDGPCardTapped. Updates run one at
 * a time behind a single-slot semaphore, and each new update cancels the one before it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    internal sealed class DomesticGpItemViewModel : HomeItemViewModelBase, IHomeViewModel
    {
        private readonly Lazy<IConfigurationService> featureFlagService;
        private readonly Lazy<IMembershipSession> membershipService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IDeviceService> deviceService;

        /// <summary>
        /// Initial count 1 lets only one UpdateDetailsAsync hold the lock, so later calls wait in
        /// WaitAsync.
        /// </summary>
        private readonly SemaphoreSlim updateDetailsSemaphoreSlim = new SemaphoreSlim(1);
        private readonly HomeScreenItem homeScreenItemModel = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Icon = ScreenKind.Settings,
        };

        /// <summary>
        /// A new source is created for each update, and the previous one is cancelled, so an older
        /// update either stops while waiting for the lock or stops at the cancellation check.
        /// </summary>
        private CancellationTokenSource updateDetailsCancelTokenSource;
        private readonly string productViewRouteName;

        public DomesticGpItemViewModel(
            Lazy<IMembershipSession> membershipService,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IConfigurationService> featureFlagService,
            Lazy<IMessenger> messenger,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IDeviceService> deviceService)
            : base(membershipService, navigationService, messenger, exceptionLogger)
        {
            this.membershipService = membershipService;
            this.featureFlagService = featureFlagService;
            this.analyticsService = analyticsService;
            this.deviceService = deviceService;
            // The constructor does not wait for this background task, so IsVisible and the title
            // are set later, when the update finishes.
            this.RefreshVisibility();
        }

        protected override string PrimaryNavigationPath => this.productViewRouteName;

        public override HomeScreenItem HomeScreenItem => this.homeScreenItemModel;

        protected override async Task UpdateDetailsAsync()
        {
            if (this.updateDetailsCancelTokenSource is not null)
            {
                this.updateDetailsCancelTokenSource.Cancel();
            }

            this.updateDetailsCancelTokenSource = new CancellationTokenSource();
            var cancelToken = this.updateDetailsCancelTokenSource.Token;
            // Stays false if WaitAsync is cancelled. The finally block then skips Release, so it
            // cannot free a slot this call never held.
            var isLockTaken = false;
            try
            {
                await this.updateDetailsSemaphoreSlim.WaitAsync(cancelToken);
                isLockTaken = true;

                var dgpBrokerFlag = await this.featureFlagService.Value.IsFeatureOnAsync(CardFlags.Premium, true);
                var isDGPPilotUser = await this.membershipService.Value.IsInDomesticGpPilotCohortAsync();
                // Checked after both awaits so an update that a newer call replaced does not write
                // its results over the newer ones. The awaits themselves are not given the token.
                cancelToken.ThrowIfCancellationRequested();

                // Both checks must pass. For example, flag on but not in the cohort gives
                // IsVisible = false, and the title and description are left as they were.
                if (!dgpBrokerFlag || !isDGPPilotUser)
                {
                    this.IsVisible = false;
                    return;
                }

                this.IsVisible = true;
                var currentDgpItem = this.membershipService.Value.GetDomesticGpConnectedCareItem();

                // A null item, a null type or an unlisted enum value all give an empty title.
                var titleBasedOnConnectedCareType = currentDgpItem?.ConnectedCareType is ConnectedCareType connectedCareType
                    ? connectedCareType switch
                    {
                        ConnectedCareType.DomesticGp => AppResources.DomesticGpMenuItemTitleForDomestic,
                        ConnectedCareType.InternationalGp => AppResources.DomesticGpMenuItemTitleForOverseas,
                        _ => string.Empty
                    }
                    : string.Empty;

                this.HomeScreenItem.Title = titleBasedOnConnectedCareType;
                this.HomeScreenItem.Description = AppResources.DomesticGpHomeScreenDescription;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure is logged and ignored, and the card keeps its previous state.
                // Cancellation is ignored without logging.
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                if (isLockTaken)
                {
                    this.updateDetailsSemaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool and is not awaited, so errors are handled only by the catch
        /// inside OpenDomesticGpAsync.
        /// </summary>
        protected override void PrimaryNavigationAction() => Task.Run(async () => await this.OpenDomesticGpAsync()).ConfigureAwait(false);

        private async Task OpenDomesticGpAsync()
        {
            try
            {
                // The event is logged before the URL is looked up, so a tap is counted even when
                // no page opens.
                this.analyticsService.Value.LogEvent(StringTable.Text153, this.GetAnalyticsProperties(), false, true, null);
                var dgpItem = this.membershipService.Value.GetDomesticGpConnectedCareItem();
                var dgpPortalUrl = string.Empty;
                if (dgpItem is not null && dgpItem.ConnectedCareType is not null)
                {
                    var connectedCareType = (ConnectedCareType)dgpItem.ConnectedCareType;
                    // Both known types use the same ConnectedCareUrl. Any other type keeps the
                    // empty string, which the later check turns into no action.
                    dgpPortalUrl = connectedCareType switch
                    {
                        ConnectedCareType.DomesticGp => dgpItem.ConnectedCareUrl,
                        ConnectedCareType.InternationalGp => dgpItem.ConnectedCareUrl,
                        _ => string.Empty
                    };
                }

                this.OnDGPCardTapped(dgpPortalUrl);
            }
            catch (Exception ex)
            {
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(ex);
            }
        }

        private void RefreshVisibility() => Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);

        private void OnDGPCardTapped(string portalUrl)
        {
            // An empty, relative or malformed URL fails TryCreate, so the tap does nothing and no
            // error is shown.
            if (portalUrl is not null && Uri.TryCreate(portalUrl, UriKind.Absolute, out var dgpPortalUri))
            {
                this.deviceService.Value.ShowWebPage(dgpPortalUri, true);
            }
        }

        private List<KeyValuePair<string, string>> GetAnalyticsProperties()
        {
            var analyticsList = new List<KeyValuePair<string, string>>();
            var cover = this.membershipService.Value.Membership.Cover;

            // A null cover gives a null package name, and no package entry is added.
            var currentPackage = cover?.PackageName ?? null;
            if (!string.IsNullOrEmpty(currentPackage))
            {
                analyticsList.Add(new KeyValuePair<string, string>(StringTable.Text004, currentPackage));
            }

            var currentSubCategory = this.membershipService.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(currentSubCategory))
            {
                analyticsList.Add(new KeyValuePair<string, string>(StringTable.Text012, currentSubCategory));
            }

            // Only non-empty values are added, so the list may hold zero, one or two pairs.
            return analyticsList;
        }
    }
}
