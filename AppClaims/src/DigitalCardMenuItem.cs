/*
 * Shows the digital membership card as a home-screen item. It decides whether the item is visible
 * and, on iOS, what its clickable sub-text says, by asking the digital card service. A refresh
 * runs once on construction. It runs again for every NoticeWrapper message and for HandleHolder
 * messages whose card matches the current membership. Each refresh runs UpdateDetailsAsync on a
 * thread-pool task. A new refresh cancels the previous one's token, and a semaphore lets only one
 * run at a time. A tap goes through a separate async lock, checks the install state, then opens or
 * installs the card on the main thread.
 */
#nullable enable
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices;

namespace App.Claims
{
    /// <summary>
    /// Represents item displayed on home screen representing the digital membership card.
    /// </summary>
    internal sealed class DigitalCardMenuItem : HomeItemViewModelBase, IHomeViewModel
    {
        private readonly Lazy<IDigitalCardService> digitalCardService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMessenger> messenger;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Initial count 1 makes this a mutex around the body of UpdateDetailsAsync. A caller still
        /// waiting here is released by cancellation when a newer refresh starts.
        /// </summary>
        private readonly SemaphoreSlim updateSemaphore = new(1);

        private readonly AsyncLock navigationLock = new();

        private readonly string primaryNavigationPath;

        /// <summary>
        /// This one instance is handed out by HomeScreenItem and changed in place by
        /// UpdateDetailsAsync, so its SubText and IsSubTextClickable persist between refreshes.
        /// </summary>
        private readonly HomeScreenItem homeScreenItem = new(HomeScreenItemType.Standard)
        {
            Title = AppResources.MainMenuUpliftMembershipLabel,
            Description = AppResources.ActiveCardMenuItemSubtitle,
            Icon = ScreenKind.Benefits,
        };

        /// <summary>
        /// Cached install state. Changing it through IsCardInstalled also sets IsDirty.
        /// </summary>
        private bool isCardInstalled;
        private bool IsDirty { get; set; }
        /// <summary>
        /// Last sub-text seen by UpdateSubText, used to detect a change between refreshes.
        /// </summary>
        private string? lastSubText;
        /// <summary>
        /// Replaced on every refresh, so only the newest refresh holds an uncancelled token.
        /// </summary>
        private CancellationTokenSource? updateCancellationSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardMenuItem"/> class.
        /// </summary>
        /// <param name="membershipSession">Membership session.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="digitalCardService">Digital card service.</param>
        /// <param name="analyticsService">Analytics service.</param>
        /// <param name="messenger">Messenger.</param>
        /// <param name="exceptionLogger">Exception logger.</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher.</param>
        public DigitalCardMenuItem(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IDigitalCardService> digitalCardService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IMessenger> messenger,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(membershipSession, navigationService, messenger, exceptionLogger)
        {
            this.digitalCardService = digitalCardService;
            this.analyticsService = analyticsService;
            this.messenger = messenger;
            this.mainThreadDispatcher = mainThreadDispatcher;

            // Registering also starts the first background refresh, so constructing the item
            // triggers a service query.
            this.RegisterMessages();
        }

        /// <inheritdoc />
        protected override string PrimaryNavigationPath
            => primaryNavigationPath;

        private bool IsCardInstalled
        {
            get
            {
                return this.isCardInstalled;
            }

            set
            {
                // Equal values return early so IsDirty marks only real changes. A change from
                // false to true sets it; a repeated true does not.
                if (this.isCardInstalled == value)
                {
                    return;
                }

                this.isCardInstalled = value;
                this.IsDirty = true;
            }
        }

        /// <inheritdoc />
        public override HomeScreenItem HomeScreenItem
            => this.homeScreenItem;

        /// <inheritdoc/>
        protected override async Task UpdateDetailsAsync()
        {
            // Cancelling first stops an older refresh that is still waiting on the semaphore, or
            // that reaches one of the cancellation checks after an await, so the newest request
            // wins.
            this.updateCancellationSource?.Cancel();
            this.updateCancellationSource = new();
            CancellationToken cancellationToken = this.updateCancellationSource.Token;

            // The flag ensures Release runs only if WaitAsync succeeded. A wait cancelled before
            // acquiring must not release, or the count would rise above one.
            bool isLockTaken = false;
            try
            {
                await this.updateSemaphore.WaitAsync(cancellationToken);
                isLockTaken = true;

                PolicyDetails? cover = this.lazyDataService.Value?.Membership?.Cover;
                bool isFeatureOn = await this.digitalCardService.Value.IsDigitalCardFeatureOnAsync().ConfigureAwait(false);
                // Checked after each await so a superseded refresh does not apply stale results.
                cancellationToken.ThrowIfCancellationRequested();

                // Without cover or with the feature off the item is hidden. The return still
                // passes through finally, which releases the semaphore.
                if (cover == null || !isFeatureOn)
                {
                    this.IsVisible = false;
                    return;
                }

                // Only iOS queries the install state and sets sub-text. Other platforms just
                // become visible.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    bool isInstalled = await this.digitalCardService.Value.IsDigitalCardInstalledAsync().ConfigureAwait(false);
                    cancellationToken.ThrowIfCancellationRequested();

                    this.IsCardInstalled = isInstalled;
                    this.HomeScreenItem.SubText = isInstalled ? AppResources.OpenWalletButton : AppResources.AddToAppleWalletButton;
                    this.HomeScreenItem.IsSubTextClickable = true;

                    // Must run after SubText is assigned, since it compares the new value with
                    // lastSubText.
                    this.UpdateSubText();
                }

                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
                // Aborted
            }
            catch (Exception error)
            {
                // Other failures are logged and swallowed, leaving IsVisible as it was.
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(error).ConfigureAwait(false);
            }
            finally
            {
                if (isLockTaken)
                {
                    this.updateSemaphore.Release();
                }
            }
        }

        /// <inheritdoc/>
        protected override async void PrimaryNavigationAction()
        {
            // The lock serialises taps, so a second tap waits until the first open or install
            // finishes instead of running alongside it. As an async void method, an exception here
            // is not observed by the caller, so it is logged here.
            try
            {
                using (await this.navigationLock.LockAsync())
                {
                    await this.OpenOrInstallCardAsync().ConfigureAwait(false);
                }
            }
            catch (Exception error)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(error).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // Removes the two handlers added in RegisterMessages, alongside whatever the base
            // class unregisters.
            this.messenger.Value.Unregister<HandleHolder>(this);
            this.messenger.Value.Unregister<NoticeWrapper>(this);
        }

        private void RegisterMessages()
        {
            this.messenger.Value.Register<HandleHolder>(this, this.OnDigitalCardChanged);
            this.messenger.Value.Register<NoticeWrapper>(this, this.OnNoticeReceived);
            // Fire-and-forget. UpdateDetailsAsync catches its own exceptions, so nothing needs to
            // observe this task.
            _ = Task.Run(this.RunUpdateDetailsAsync).ConfigureAwait(false);
        }

        private void OnDigitalCardChanged(object recipient, HandleHolder message)
        {
            DigitalCard3? card = message.Connection;
            // Messages without a card, or whose card has no membership id, are ignored.
            if (card?.MembershipId == null)
            {
                return;
            }

            long? cardMembershipId = card.MembershipId;
            long? currentMembershipId = this.lazyDataService.Value.MembershipId;
            // A refresh runs only for the current membership. Card id 42 with current id 42
            // refreshes; 42 against null does not.
            if (cardMembershipId != currentMembershipId)
            {
                return;
            }

            _ = Task.Run(this.RefreshForMembershipAsync).ConfigureAwait(false);
        }

        private void OnNoticeReceived(object recipient, NoticeWrapper message)
        {
            // Every NoticeWrapper triggers a refresh regardless of its content.
            _ = Task.Run(this.RefreshOnNoticeAsync).ConfigureAwait(false);
        }

        private async Task OpenOrInstallCardAsync()
        {
            // The install state is queried again on each tap, on every platform, rather than using
            // the cached IsCardInstalled.
            bool isInstalled = await this.digitalCardService.Value.IsDigitalCardInstalledAsync().ConfigureAwait(false);
            if (isInstalled)
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.OpenCardAsync);
            }
            else
            {
                // This analytics event is logged only on the install path, before installing.
                this.analyticsService.Value.LogEvent(StringTable.Text253, null, false, false, null);
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.InstallCardAsync);
            }
        }

        /// <summary>
        /// The first non-empty value is only recorded and does not mark the item dirty. Later
        /// differing values do. For example, null then "Open" records "Open"; "Open" then "Add"
        /// sets IsDirty.
        /// </summary>
        private void UpdateSubText()
        {
            if (string.IsNullOrEmpty(this.lastSubText))
            {
                this.lastSubText = this.HomeScreenItem.SubText;
            }
            else if (this.lastSubText != this.HomeScreenItem.SubText)
            {
                this.lastSubText = this.HomeScreenItem.SubText;
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// This and the next two wrappers each give Task.Run a parameterless Task-returning method
        /// that calls UpdateDetailsAsync.
        /// </summary>
        private async Task RunUpdateDetailsAsync()
        {
            await this.UpdateDetailsAsync();
        }

        private async Task RefreshForMembershipAsync()
        {
            await this.UpdateDetailsAsync();
        }

        private async Task RefreshOnNoticeAsync()
        {
            await this.UpdateDetailsAsync();
        }

        private async Task OpenCardAsync()
        {
            // Runs on the main thread via OpenOrInstallCardAsync, once the service reports the
            // card installed.
            await this.digitalCardService.Value.OpenDigitalCardAsync(false, false).ConfigureAwait(false);
        }

        private async Task InstallCardAsync()
        {
            // Runs on the main thread via OpenOrInstallCardAsync, when the service reports no
            // installed card.
            await this.digitalCardService.Value.InstallDigitalCardAsync().ConfigureAwait(false);
        }
    }
}
