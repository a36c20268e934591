/*
 * Supplies the always-visible home-screen contact tile and fills its sub-text and sub-value from
 * the nearest centre's suburb. The constructor registers for AccountLinkedMessage and then calls
 * StartInitialization. UpdateDetailsAsync takes the centre set by the message handler or, if none
 * is set yet, the service's last found centre. The handler stores the selected centre, raises a
 * flag and schedules an update on the thread pool, which then raises one content-changed
 * notification. A single-slot semaphore lets only one update run at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;

namespace App.Claims
{
    /// <summary>
    /// Represents the <see cref="NearestCentreContactItem"/>.
    /// </summary>
    public sealed class NearestCentreContactItem : HomeScreenViewModelBase, AlertingItem
    {
        /// <summary>
        /// Resolved only when Value is first read, inside UpdateDetailsAsync.
        /// </summary>
        private readonly Lazy<INearestCentreService> nearestCentreService;
        private readonly Lazy<ISharedMessenger> messenger;
        private readonly HomeScreenItem homeScreenItem = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Title = AppResources.MainMenuContactTitle,
            Description = AppResources.MainMenuContactSubtitle,
            TileIcon = HomeScreenIcon.Phone,
            OrderSequence = HomeScreenOrder.FindUs,
        };

        /// <summary>
        /// Initial count of one, so concurrent UpdateDetailsAsync calls, such as one from
        /// initialization and one from a message, run one after the other.
        /// </summary>
        private readonly SemaphoreSlim homeScreenItemLock = new SemaphoreSlim(1);

        /// <summary>
        /// Set only by the message handler and cleared by the next update, so each message leads to
        /// at most one NotifyContentChanged call.
        /// </summary>
        private bool needUpdateHomeScreenItem;

        /// <summary>
        /// Null until a message or the service supplies a centre, and the tile shows empty text
        /// while it is null.
        /// </summary>
        private BravavelCentre nearestCentre;

        /// <summary>
        /// Initializes a new instance of the <see cref="NearestCentreContactItem"/> class.
        /// </summary>
        /// <param name="membershipService">The <see cref="MembershipService"/>.</param>
        /// <param name="navigationService">The <see cref="INavigationService"/>.</param>
        /// <param name="nearestCentreService">The <see cref="INearestCentreService"/>.</param>
        /// <param name="messenger">The <see cref="ISharedMessenger"/>.</param>
        /// <param name="loggingService">The<see cref="ILoggingService"/>.</param>
        public NearestCentreContactItem(
            Lazy<MembershipService> membershipService,
            Lazy<INavigationService> navigationService,
            Lazy<INearestCentreService> nearestCentreService,
            Lazy<ISharedMessenger> messenger,
            Lazy<ILoggingService> loggingService)
            : base(membershipService, navigationService, messenger, loggingService)
        {
            this.nearestCentreService = nearestCentreService;
            this.messenger = messenger;

            // The message handler is in place before StartInitialization is called.
            this.RegisterMessage();
            this.StartInitialization();
        }

        /// <inheritdoc />
        protected override string PrimaryNavigationPath => PageIdentifierConstants.ContactScreen;

        /// <inheritdoc />
        public override HomeScreenItem HomeScreenItem => this.homeScreenItem;

        /// <inheritdoc />
        public override bool IsVisible => true;

        /// <inheritdoc />
        protected override async Task UpdateDetailsAsync()
        {
            try
            {
                await this.homeScreenItemLock.WaitAsync().ConfigureAwait(false);

                // A centre that is already set, for example one from a message, wins, so the
                // service is read only while none is known.
                if (this.nearestCentre is null)
                {
                    var nearestBravavelCentre = this.nearestCentreService.Value.LastFoundNearestCentre;

                    if (nearestBravavelCentre != null)
                    {
                        this.nearestCentre = nearestBravavelCentre;
                    }
                }

                // With no centre both values are empty; with a centre whose Suburb is null the
                // label shows but the value stays empty.
                this.HomeScreenItem.SubText =
                    this.nearestCentre == null
                        ? string.Empty
                        : AppResources.MainMenuContactLabel;
                this.HomeScreenItem.SubValue = this.nearestCentre?.Suburb ?? string.Empty;

                // A routine refresh updates the tile values without notifying; only a
                // linked-account message triggers notification.
                if (this.needUpdateHomeScreenItem)
                {
                    this.needUpdateHomeScreenItem = false;

                    this.NotifyContentChanged();
                }

                this.IsVisible = true;
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so neither the base class nor the discarded
                // message-handler task sees them.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }
            finally
            {
                this.homeScreenItemLock.Release();
            }
        }

        /// <inheritdoc />
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // Removes the subscription made in RegisterMessage.
            this.messenger.Value.Unregister<AccountLinkedMessage>(this);
        }

        /// <summary>
        /// Register messages.
        /// </summary>
        private void RegisterMessage()
        {
            this.messenger.Value.Register<AccountLinkedMessage>(
                this,
                (_, message) =>
                {
                    this.nearestCentre = message.SelectedCentre;
                    this.needUpdateHomeScreenItem = true;
                    // The task is discarded, so the handler returns at once and the update waits
                    // its turn on the semaphore.
                    _ = Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);
                });
        }
    }
}
