/*
 * Drives a home-screen tile that always shows and whose sub-line gives the suburb of the nearest
 * centre. The centre is cached in a field, set either from a CentreHolder message or, while
 * nothing is cached, from the branch service's last found centre. Each refresh runs
 * UpdateDetailsAsync on a background task under a one-slot semaphore and writes the label and
 * suburb into the shared HomeScreenItem. Refreshes start at construction and on every message, and
 * the message subscription is removed in UnregisterMessage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Bravavel.Mobile.MyBravavel.Droid.Navigation.Routing;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    internal sealed class NearestCentreHomeItemViewModel : HomeItemViewModelBase, IHomeViewModel
    {
        private readonly Lazy<IExceptionLogger> _logger;
        private readonly Lazy<INearestBranchService> _nearestBranchService;
        private readonly Lazy<IMessenger> _messenger;
        /// <summary>
        /// One-slot lock so refreshes from the constructor and from messages, running on separate
        /// tasks, update the tile one at a time.
        /// </summary>
        private readonly SemaphoreSlim concurrencyLock = new SemaphoreSlim(1);

        private readonly HomeScreenItem homeScreenItem = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Title = AppResources.MainMenuContactTitle,
            Description = AppResources.MainMenuContactSubtitle,
            Icon = ScreenKind.Providers,
        };

        /// <summary>
        /// Null means no centre is known yet, which leaves the tile's sub-line empty.
        /// </summary>
        private BravavelCentre _bravavelCentreNearestMe;

        public NearestCentreHomeItemViewModel(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<INearestBranchService> nearestBranchService,
            Lazy<IMessenger> messenger,
            Lazy<IExceptionLogger> logger)
            : base(membershipSession, navigationService, messenger, logger)
        {
            this._logger = logger;
            this._nearestBranchService = nearestBranchService;
            this._messenger = messenger;

            this.RegisterMessage();
        }

        public override bool IsVisible => true;

        protected override string PrimaryNavigationPath => StaticRoutes.HomeContactRoute;

        public override HomeScreenItem HomeScreenItem => this.homeScreenItem;

        protected override async Task UpdateDetailsAsync()
        {
            try
            {
                await this.concurrencyLock.WaitAsync();

                // We need to get the nearest bravavel centre because we will show last found bravavel centre in different cases.
                // (like when the user hasn't given location permission or couldn't find any bravavel centre near them, this way we will show last one)
                if (this._bravavelCentreNearestMe == null)
                {
                    // Read only while the cache is empty, so a centre already delivered by message
                    // is never replaced by the service's value.
                    var tempBravavelCentreNearestMe = this._nearestBranchService.Value.LastFoundNearestCentre;
                    if (tempBravavelCentreNearestMe != null)
                    {
                        this._bravavelCentreNearestMe = tempBravavelCentreNearestMe;
                    }
                }

                // A known centre with a null Suburb still gets the label, with an empty value.
                this.HomeScreenItem.SubText = this._bravavelCentreNearestMe != null ? AppResources.MainMenuContactLabel : string.Empty;
                this.HomeScreenItem.SubValue = this._bravavelCentreNearestMe?.Suburb ?? string.Empty;
            }
            catch (Exception ex)
            {
                await this._logger.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                this.concurrencyLock.Release();
            }
        }

        [UsedImplicitly]
        private void OnLastBravavelCentreNearestMeServicesAssigned(object recipient, CentreHolder message)
        {
            // A message carrying a null centre clears the cache, so the next refresh falls back to
            // the service's last found centre.
            this._bravavelCentreNearestMe = message.Centre;
            // Not awaited; failures inside the refresh are logged by UpdateDetailsAsync itself.
            Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);
        }

        #region private method

        private void RegisterMessage()
        {
            this._messenger.Value.Register<CentreHolder>(this, this.OnLastBravavelCentreNearestMeServicesAssigned);
            // Initial refresh, so the tile can show the service's last centre before any message
            // arrives.
            Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);
        }

        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // Runs after the base cleanup and removes only the CentreHolder subscription for this
            // recipient.
            this._messenger.Value.Unregister<CentreHolder>(this);
        }

        #endregion
    }
}
