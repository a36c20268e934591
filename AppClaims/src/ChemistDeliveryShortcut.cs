/*
 * Runs a home-screen tile for chemist delivery. The tile is shown only when the member is in the
 * e-pharmacy cohort, and tapping it opens the e-pharmacy presenter. Construction registers a
 * ChatMessage handler and queues a first refresh. The handler queues another refresh when a status
 * flag turns on. Each refresh goes through UpdateDetailsAsync, which drops older refreshes still
 * waiting and lets only one run set the title, description and visibility at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    internal sealed class ChemistDeliveryShortcut : HomeScreenViewModelBase, AlertingItem, IDisposable
    {
        private readonly Lazy<IEPharmaPresenter> _ePharmaPresenter;
        private readonly Lazy<ISharedMessenger> _messenger;
        /// <summary>
        /// Has one slot, so only one refresh changes the tile's fields at a time.
        /// </summary>
        private readonly SemaphoreSlim _updatingSemaphore = new SemaphoreSlim(1);
        private readonly string _navigationPath;

        /// <summary>
        /// Replaced on each refresh. Cancelling the earlier source makes a refresh still waiting on
        /// the semaphore stop, so it does not run after a newer one.
        /// </summary>
        private CancellationTokenSource _updatingCancellationTokenSource;

        public ChemistDeliveryShortcut(
            Lazy<MembershipService> membershipService,
            Lazy<INavigationService> navigationService,
            Lazy<IEPharmaPresenter> ePharmaPresenter,
            Lazy<ISharedMessenger> messenger,
            Lazy<ILoggingService> loggingService)
            : base(membershipService, navigationService, messenger, loggingService)
        {
            _messenger = messenger;
            _ePharmaPresenter = ePharmaPresenter;
            RegisterAsyncMessages();
            StartInitialization();
        }

        public override HomeScreenItem HomeScreenItem { get; } = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            TileIcon = HomeScreenIcon.EPharma,
            OrderSequence = HomeScreenOrder.EPharma,
        };

        protected override string PrimaryNavigationPath => _navigationPath;

        protected override async Task UpdateDetailsAsync()
        {
            _updatingCancellationTokenSource?.Cancel();
            _updatingCancellationTokenSource = new CancellationTokenSource();

            var cancellationToken = _updatingCancellationTokenSource.Token;
            bool semaphoreAcquired = false;

            try
            {
                await _updatingSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
                semaphoreAcquired = true;

                // Checked again after the wait, because a newer call may cancel this token just as
                // the slot is granted.
                cancellationToken.ThrowIfCancellationRequested();

                bool isInEPharmaCohort = await LazyDataService.Value.IsInEPharmacyCohortAsync().ConfigureAwait(false);
                if (!isInEPharmaCohort)
                {
                    // When the member is outside the cohort, only visibility changes and the title
                    // and description keep their old values.
                    IsVisible = false;
                    return;
                }

                HomeScreenItem.Title = AppResources.MainMenuUpliftChemistDeliveryLabel;
                HomeScreenItem.Description = AppResources.ChemistDeliveryHomeScreenDescription;
                IsVisible = true;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                // Other failures are logged and swallowed, so the tile keeps whatever state it had
                // before.
                await LazyLoggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }
            finally
            {
                // If WaitAsync was cancelled, no slot was taken. The semaphore has no maximum, so
                // releasing here would let two refreshes run at once.
                if (semaphoreAcquired)
                {
                    _updatingSemaphore.Release();
                }
            }
        }

        protected override void PrimaryNavigationAction()
        {
            // Runs on the thread pool so the navigation action returns at once, and the presenter
            // call is not awaited.
            _ = Task.Run(async () => await PresentEPharmacyAsync());
        }

        protected override void UnregisterMessage()
        {
            _messenger.Value.Unregister<ChatMessage>(this);
            base.UnregisterMessage();
        }

        private async Task PresentEPharmacyAsync()
        {
            await _ePharmaPresenter.Value.PresentEPharmaAsync().ConfigureAwait(false);
        }

        private void RegisterAsyncMessages()
        {
            _messenger.Value.Register<ChatMessage>(this, (recipient, message) =>
            {
                // Triggers only when Flag4096 goes from unset to set. Messages where it was
                // already set cause no refresh.
                if (message.CurrentStatus.HasFlag(CardFeature.Flag4096) &&
                    !message.PreviousStatus.HasFlag(CardFeature.Flag4096))
                {
                    _ = Task.Run(async () => await UpdateDetailsAsync().ConfigureAwait(false));
                }
            });

            _ = Task.Run(async () => await UpdateDetailsAsync().ConfigureAwait(false));
        }
    }
}
