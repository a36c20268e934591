/*
 * Runs the home-screen tile for a digital healthcare card. It decides whether the tile shows from
 * the membership cover and a feature flag. On iOS devices with NFC it also sets a clickable
 * subtext based on whether the card is in the wallet. Tapping the tile opens the card or installs
 * it. Membership-changed and payment-updated messages rerun the update on a thread-pool task. Each
 * new update cancels the one before it, and updates run one at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Microsoft.Maui.Devices;

namespace App.Claims
{
    /// <summary>
    /// Digital healthcare card view model.
    /// </summary>
    public sealed class DigitalCardViewModel3 : HomeScreenViewModelBase, AlertingItem
    {
        private readonly Lazy<DigitalCardService2> digitalCardService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        /// <summary>
        /// Single-slot semaphore, so only one UpdateDetailsAsync body runs at a time.
        /// </summary>
        private readonly SemaphoreSlim updateLock = new(1);
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        /// <summary>
        /// Serializes taps, so a second tap waits until the first RefreshCardAsync has finished.
        /// </summary>
        private readonly AsyncLockProvider navigationLock = new();
        /// <summary>
        /// Static tile content; SubText and IsSubTextClickable are filled in later by
        /// UpdateDetailsAsync.
        /// </summary>
        private readonly HomeScreenItem homeScreenItem = new(HomeScreenItemType.Standard)
        {
            Title = AppResources.MainMenuUpliftMembershipLabel,
            Description = AppResources.ActiveCardMenuItemSubtitle,
            TileIcon = HomeScreenIcon.ProfileColour,
            OrderSequence = HomeScreenOrder.DigitalHealthCard,
        };

        private readonly string primaryNavigationPath;

        private bool isDigitalCardInstalled;
        /// <summary>
        /// Token source of the latest update, replaced on every call after the previous one is
        /// cancelled.
        /// </summary>
        private CancellationTokenSource updateCancellation;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalCardViewModel3"/> class.
        /// </summary>
        /// <param name="membershipService">Membership service</param>
        /// <param name="navigationService">Navigation service</param>
        /// <param name="digitalCardService">Digital card service</param>
        /// <param name="analyticsTracker">Analytics tracker</param>
        /// <param name="sharedMessenger">Shared messenger</param>
        /// <param name="loggingService">Logging service dependency</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher</param>
        /// <param name="deviceCapabilities">Device capabilities</param>
        public DigitalCardViewModel3(
            Lazy<MembershipService> membershipService,
            Lazy<INavigationService> navigationService,
            Lazy<DigitalCardService2> digitalCardService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ISharedMessenger> sharedMessenger,
            Lazy<ILoggingService> loggingService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IDeviceCapabilities> deviceCapabilities)
            : base(membershipService, navigationService, sharedMessenger, loggingService)
        {
            this.digitalCardService = digitalCardService;
            this.analyticsTracker = analyticsTracker;
            this.sharedMessenger = sharedMessenger;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.deviceCapabilities = deviceCapabilities;

            // Handlers registered here are removed in the UnregisterMessage override.
            RegisterMessage();
            StartInitialization();
        }

        /// <inheritdoc/>
        protected override string PrimaryNavigationPath => primaryNavigationPath;

        private bool IsDigitalCardInstalled
        {
            get => isDigitalCardInstalled;
            set
            {
                // SetProperty returns true only when the value differs, so false→true notifies
                // content change but true→true does not.
                if (SetProperty(ref isDigitalCardInstalled, value))
                {
                    NotifyContentChanged();
                }
            }
        }

        /// <inheritdoc/>
        public override HomeScreenItem HomeScreenItem => homeScreenItem;

        /// <inheritdoc/>
        protected override async Task UpdateDetailsAsync()
        {
            // Cancelling the previous source makes an older call still blocked in WaitAsync throw
            // OperationCanceledException and exit quietly, so the newest request wins.
            updateCancellation?.Cancel();
            updateCancellation = new CancellationTokenSource();
            CancellationToken cancellationToken = updateCancellation.Token;
            // Tracks whether the semaphore was acquired; releasing after a cancelled wait would
            // raise the count and let two updates run together.
            var lockTaken = false;
            try
            {
                await updateLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                lockTaken = true;
                // Re-checked after acquiring, because a newer call may have cancelled this one
                // while it waited.
                cancellationToken.ThrowIfCancellationRequested();
                var cover = LazyDataService.Value?.Membership?.Cover;
                var isFeatureOn = await digitalCardService.Value.IsDigitalCardFeatureOnAsync().ConfigureAwait(false);
                // Hidden when there is no cover or the feature is off, e.g. cover present but flag
                // false → hidden.
                if (cover is null || !isFeatureOn)
                {
                    IsVisible = false;
                    return;
                }

                // Only iOS with NFC gets the wallet subtext; other devices become visible with the
                // subtext untouched.
                if (DeviceInfo.Platform == DevicePlatform.iOS && deviceCapabilities.Value.IsNfcAvailable)
                {
                    var isInstalled = await digitalCardService.Value.IsDigitalCardInstalledAsync().ConfigureAwait(false);
                    // Drops a stale result if a newer update started during the installed check.
                    cancellationToken.ThrowIfCancellationRequested();
                    HomeScreenItem.SubText = isInstalled ? AppResources.OpenWalletButton : AppResources.AddToAppleWalletButton;
                    HomeScreenItem.IsSubTextClickable = true;
                    IsDigitalCardInstalled = isInstalled;
                }

                IsVisible = true;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Other failures are logged, and IsVisible keeps its previous value.
                await LazyLoggingService.Value.LogHandledExceptionAsync(e).ConfigureAwait(false);
            }
            finally
            {
                if (lockTaken)
                {
                    updateLock.Release();
                }
            }
        }

        /// <inheritdoc/>
        protected override async void PrimaryNavigationAction()
        {
            // The method is async void, so every exception from the refresh is caught here; the
            // lock is released when the using block ends.
            using (await navigationLock.LockAsync())
            {
                try
                {
                    await RefreshCardAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    await LazyLoggingService.Value.LogHandledExceptionAsync(e).ConfigureAwait(false);
                }
            }
        }

        /// <inheritdoc/>
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            sharedMessenger.Value.Unregister<MembershipChangedMessage2>(this);
            sharedMessenger.Value.Unregister<PaymentUpdatedMessage>(this);
        }

        private void RegisterMessage()
        {
            sharedMessenger.Value.Register<MembershipChangedMessage2>(this, OnMembershipChanged);
            sharedMessenger.Value.Register<PaymentUpdatedMessage>(this, OnPaymentUpdated);
        }

        private void OnMembershipChanged(object sender, MembershipChangedMessage2 message)
        {
            // Ignores messages without a membership id or for a different membership than the
            // current one.
            if (message.Card?.MembershipId is null || message.Card?.MembershipId != LazyDataService.Value.MembershipId)
            {
                return;
            }

            // Fire-and-forget on the thread pool; errors are handled inside UpdateDetailsAsync.
            _ = Task.Run(RunUpdateDetailsAsync).ConfigureAwait(false);
        }

        private void OnPaymentUpdated(object sender, PaymentUpdatedMessage message)
        {
            // Any payment update reruns the update, with no membership check.
            _ = Task.Run(ReloadDetailsAsync).ConfigureAwait(false);
        }

        private async Task RefreshCardAsync()
        {
            // iOS without NFC always shows the in-app card instead of touching the wallet.
            if (DeviceInfo.Platform == DevicePlatform.iOS && !deviceCapabilities.Value.IsNfcAvailable)
            {
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(OpenInAppCardAsync);
                return;
            }

            // The installed check runs on the current thread; only the resulting UI action is
            // marshalled to the main thread.
            if (await digitalCardService.Value.IsDigitalCardInstalledAsync().ConfigureAwait(false))
            {
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(OpenDigitalCardAsync);
            }
            else
            {
                // The analytics event is logged only on the install path, before the install
                // starts.
                analyticsTracker.Value.LogEvent(AnalyticsEvents.AddDigitalCardTapped, null, false, false, null);
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(InstallDigitalCardAsync);
            }
        }

        /// <summary>
        /// Wrapper giving Task.Run a parameterless task delegate for the membership-changed path.
        /// </summary>
        private async Task RunUpdateDetailsAsync()
        {
            await UpdateDetailsAsync();
        }

        /// <summary>
        /// Same wrapper used for the payment-updated path.
        /// </summary>
        private async Task ReloadDetailsAsync()
        {
            await UpdateDetailsAsync();
        }

        /// <summary>
        /// Passed to InvokeOnMainThreadAsync, so the service call starts on the main thread.
        /// </summary>
        private async Task OpenInAppCardAsync()
        {
            await digitalCardService.Value.OpenInAppDigitalCard().ConfigureAwait(false);
        }

        private async Task OpenDigitalCardAsync()
        {
            // Opens the installed card with both service flags set to false.
            await digitalCardService.Value.OpenDigitalCardAsync(false, false).ConfigureAwait(false);
        }

        private async Task InstallDigitalCardAsync()
        {
            await digitalCardService.Value.InstallDigitalCardAsync().ConfigureAwait(false);
        }
    }
}
