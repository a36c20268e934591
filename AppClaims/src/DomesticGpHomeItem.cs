/*
 * A home-screen tile for a GP connected-care service. Its visibility, title and description are
 * recomputed by UpdateDetailsAsync from a remote feature flag and pilot-cohort membership. A tap
 * logs an analytics event with cover details, then opens the connected-care URL as a web page.
 * Refreshes that overlap are handled two ways: each new one cancels the previous token, and a
 * one-slot semaphore lets only one run its body at a time.
 */
namespace App.Claims {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    
    public sealed class DomesticGpHomeItem : HomeScreenViewModelBase, AlertingItem, IDisposable, INotifyPropertyChanged
    {
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<MembershipService> membership;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        /// <summary>
        /// Replaced on every refresh, after the previous source is cancelled, so an older refresh
        /// still waiting on the semaphore gives up.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private EventHandler<PropertyChangedEventArgs> weakEventSource;
        private readonly string primaryNavigationPath;
        /// <summary>
        /// An initial count of one means only one UpdateDetailsAsync body runs at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);

        /// <summary>
        /// The title shown before the first refresh; UpdateDetailsAsync overwrites it on this same
        /// instance.
        /// </summary>
        private readonly HomeScreenItem domesticGpHomeScreenItem = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Title = AppResources.DomesticGpMenuItemTitleForDomestic,
            TileIcon = HomeScreenIcon.DefaultIcon,
            OrderSequence = HomeScreenOrder.FirstPosition,
        };

        public DomesticGpHomeItem(
            Lazy<MembershipService> membership,
            Lazy<INavigationService> navigationService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ISharedMessenger> sharedMessenger,
            Lazy<ILoggingService> logger,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IDeviceCapabilities> deviceCapabilities)
            : base(membership, navigationService, sharedMessenger, logger)
        {
            this.membership = membership;
            this.analyticsTracker = analyticsTracker;
            this.deviceCapabilities = deviceCapabilities;
            this.remoteConfiguration = remoteConfiguration;
            // Runs after every field above is assigned, so anything it reaches through them sees
            // them set.
            this.StartInitialization();
        }

        public override HomeScreenItem HomeScreenItem
        {
            get
            {
                // Always the same instance, so changes made in UpdateDetailsAsync alter the tile
                // in place rather than replacing it.
                return this.domesticGpHomeScreenItem;
            }
        }

        public EventHandler<PropertyChangedEventArgs> WeakEventSource
        {
            get
            {
                return this.weakEventSource;
            }

            set
            {
                this.weakEventSource = value;
            }
        }

        protected override string PrimaryNavigationPath => this.primaryNavigationPath;

        protected override async Task UpdateDetailsAsync()
        {
            // Cancels any earlier refresh before this one starts.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            // Captured locally, so a later refresh swapping the field does not change the token
            // this run checks.
            CancellationToken cancellationToken = this.cancellationTokenSource.Token;
            // WaitAsync can throw on cancellation before acquiring the slot, so finally must
            // release only when this flag is set.
            bool semaphoreEntered = false;
            try
            {
                await this.semaphoreSlim.WaitAsync(cancellationToken).ConfigureAwait(false);
                semaphoreEntered = true;
                // Checked again after acquiring the slot, in case a newer refresh cancelled this
                // one while it waited.
                cancellationToken.ThrowIfCancellationRequested();
                bool isFeatureOn = await this.remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag2048, true).ConfigureAwait(false);
                bool isInPilotCohort = await this.LazyDataService.Value.IsInDomesticGpPilotCohortAsync().ConfigureAwait(false);
                // Both conditions must hold: with the flag on but the user outside the cohort, the
                // tile is hidden and its title is left unchanged.
                if (!isFeatureOn || !isInPilotCohort)
                {
                    this.IsVisible = false;
                    return;
                }

                var connectedCareItem = this.LazyDataService.Value.GetDomesticGpConnectedCareItem();
                // Stays empty when there is no connected-care item or its type is neither GP kind.
                string title = string.Empty;
                if (connectedCareItem != null)
                {
                    switch (connectedCareItem.ConnectedCareType)
                    {
                        case ConnectedCareType.DomesticGp:
                            title = AppResources.DomesticGpMenuItemTitleForDomestic;
                            break;
                        case ConnectedCareType.InternationalGp:
                            title = AppResources.DomesticGpMenuItemTitleForOverseas;
                            break;
                        default:
                            title = string.Empty;
                            break;
                    }
                }

                this.HomeScreenItem.Title = title;
                this.HomeScreenItem.Description = AppResources.DomesticGpHomeScreenDescription;
                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
                /* Swallowing cancelled operation exception */
            }
            catch (Exception exc)
            {
                // Other failures are logged, and visibility keeps whatever value it had before.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exc).ConfigureAwait(false);
            }
            finally
            {
                if (semaphoreEntered)
                {
                    this.semaphoreSlim.Release();
                }
            }
        }

        protected override void PrimaryNavigationAction()
        {
            // Navigation runs on the thread pool and is not awaited, so this returns at once.
            // Failures are caught and logged inside OpenConnectedCareAsync.
            Task.Run(this.NavigateAsync).ConfigureAwait(false);
        }

        private async Task OpenConnectedCareAsync()
        {
            try
            {
                // Logged before the URL is resolved, so a tap is recorded even when no page opens.
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.DomesticGpTapped, this.BuildAnalyticsParameters(), false, true, null);
                var connectedCareItem = this.LazyDataService.Value.GetDomesticGpConnectedCareItem();
                string url = string.Empty;
                if (connectedCareItem != null)
                {
                    // Both GP types use the item's own URL. Any other type leaves an empty string,
                    // which OpenUrl rejects, so nothing opens.
                    switch (connectedCareItem.ConnectedCareType)
                    {
                        case ConnectedCareType.DomesticGp:
                        case ConnectedCareType.InternationalGp:
                            url = connectedCareItem.ConnectedCareUrl;
                            break;
                        default:
                            url = string.Empty;
                            break;
                    }
                }

                this.OpenUrl(url);
            }
            catch (Exception exc)
            {
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exc).ConfigureAwait(false);
            }
        }

        private void OpenUrl(string url)
        {
            // Only absolute URIs open a page; null, empty or relative strings are ignored without
            // error.
            if (url != null && Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                this.deviceCapabilities.Value.ShowWebPage(uri, true);
            }
        }

        /// <summary>
        /// A key is added only when its value is non-empty. With no cover and no sub-category, the
        /// list is empty.
        /// </summary>
        private List<KeyValuePair<string, string>> BuildAnalyticsParameters()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            // Cover may be null and is guarded below; Membership itself is not checked here.
            var cover = this.membership.Value.Membership.Cover;
            string packageName = cover?.PackageName;
            if (!string.IsNullOrEmpty(packageName))
            {
                parameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.PackageName, packageName));
            }

            string productSubCategory = this.membership.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(productSubCategory))
            {
                parameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.ProductSubCategory, productSubCategory));
            }

            return parameters;
        }

        private async Task NavigateAsync()
        {
            // Wraps the open so that PrimaryNavigationAction has a method group to pass to
            // Task.Run.
            await this.OpenConnectedCareAsync();
        }
    }
}
