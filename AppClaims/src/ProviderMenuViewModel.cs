/*
 * Drives a home screen menu entry for providers. It shows or hides the entry based on membership
 * cover, permissions and a remote feature flag, and attaches a navigation action. The constructor
 * subscribes to TextWrapper messages and starts initialization. Each message stores its text,
 * marks it recent and queues a refresh. Refreshes run one at a time behind a single-slot
 * semaphore, and each new refresh cancels the token of the one before it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// A view model to manage the Provider navigation item.
    /// </summary>
    public sealed class ProviderMenuViewModel : HomeScreenViewModelBase, AlertingItem
    {
        /// <summary>
        /// Single slot, so only one refresh body touches HomeScreenItem at a time.
        /// </summary>
        private readonly SemaphoreSlim updateSemaphore = new(1);
        /// <summary>
        /// Replaced on every refresh after the previous source is cancelled, so an older refresh
        /// still waiting on the semaphore gives up.
        /// </summary>
        private CancellationTokenSource updateDetailsCancellationToken;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        /// <summary>
        /// Latest message text, shown as SubValue until another message replaces it.
        /// </summary>
        private string subText;
        /// <summary>
        /// Set only by the message handler and cleared once content change is notified, so ordinary
        /// refreshes do not raise that notification.
        /// </summary>
        private bool isRecent;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderMenuViewModel" /> class.
        /// </summary>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="remoteConfiguration">The remote configuration.</param>
        /// <param name="sharedMessenger">The shared messenger.</param>
        /// <param name="loggingService">The logging service.</param>
        public ProviderMenuViewModel(
            Lazy<MembershipService> membershipService,
            Lazy<INavigationService> navigationService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ISharedMessenger> sharedMessenger,
            Lazy<ILoggingService> loggingService)
            : base(membershipService, navigationService, sharedMessenger, loggingService)
        {
            this.remoteConfiguration = remoteConfiguration;
            this.sharedMessenger = sharedMessenger;

            this.RegisterMessage();
            this.StartInitialization();
        }

        /// <inheritdoc/>
        protected override string PrimaryNavigationPath => ResourceStrings.GetString(14343);

        /// <inheritdoc/>
        public override HomeScreenItem HomeScreenItem { get; } = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Title = AppResources.MainMenuProviderTitle,
            Icon = ScreenKind.Providers,
            OrderSequence = HomeScreenOrder.ProviderSite,
        };

        /// <inheritdoc />
        public override async Task AddActionsIfNeededAsync()
        {
            await base.AddActionsIfNeededAsync().ConfigureAwait(false);

            // An action already set, by the base call or an earlier call, is kept, so repeated
            // calls do not replace it.
            if (this.HomeScreenItem.PrimaryNavigationAction != null)
            {
                return;
            }

            this.HomeScreenItem.PrimaryNavigationAction = this.GoToSite;
        }

        private void RegisterMessage()
        {
            this.sharedMessenger.Value.Register<TextWrapper>(
                this,
                (recipient, message) =>
                {
                    this.subText = message.Text;
                    this.isRecent = true;
                    // The refresh is queued on the thread pool and the handler returns without
                    // waiting for it.
                    Task.Run(() => this.UpdateDetailsAsync()).ConfigureAwait(false);
                });
        }

        private void GoToSite()
        {
            ((NavigationService)this.LazyNavigationService.Value).NavigateTo(ResourceStrings.GetString(14455));
        }

        /// <inheritdoc/>
        protected override async Task UpdateDetailsAsync()
        {
            if (this.updateDetailsCancellationToken != null)
            {
                this.updateDetailsCancellationToken.Cancel();
            }

            this.updateDetailsCancellationToken = new CancellationTokenSource();
            var token = this.updateDetailsCancellationToken.Token;
            // Tracks whether the semaphore was acquired. Releasing it without acquiring would
            // raise its count to two and let two refreshes run together.
            var entered = false;

            try
            {
                await this.updateSemaphore.WaitAsync(token).ConfigureAwait(false);
                entered = true;

                // The token may be cancelled after the semaphore was acquired, for example by a
                // newer message, so the work is skipped then.
                token.ThrowIfCancellationRequested();

                var currentCover = this.LazyDataService.Value?.Membership?.Cover;
                // A missing data service counts as lacking the permission.
                var hasFindDoctorPermission = this.LazyDataService.Value?.Permissions.HasFlag(SecurityPermissions.FindDoctor) ?? false;
                var hasFindProviderPermission = this.LazyDataService.Value?.Permissions.HasFlag(SecurityPermissions.FindProvider) ?? false;
                var isFeatureOn = await this.remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag32, true).ConfigureAwait(false);

                // The entry is hidden if there is no cover, the flag is off, or neither permission
                // is held. For example, cover present with the flag on but no permissions hides
                // it.
                if (currentCover is null
                    || !isFeatureOn
                    || (!hasFindDoctorPermission && !hasFindProviderPermission))
                {
                    this.IsVisible = false;
                    return;
                }

                // Doctor permission wins: holding both permissions selects the Oshc title and
                // subtitle.
                this.HomeScreenItem.Title = hasFindDoctorPermission ? AppResources.MainMenuOshcProviderTitle : AppResources.MainMenuProviderTitle;
                this.HomeScreenItem.Description = hasFindDoctorPermission ? AppResources.MainMenuOshcProviderSubtitle : AppResources.MainMenuProviderSubtitle;
                // Blank or whitespace text, such as " ", clears both the label and the value.
                // Otherwise the label follows the same permission choice as the title.
                this.HomeScreenItem.SubText = string.IsNullOrWhiteSpace(this.subText) ? string.Empty : hasFindDoctorPermission ? AppResources.MainMenuRecentDoctorLabel : AppResources.MainMenuProviderLabel;
                this.HomeScreenItem.SubValue = string.IsNullOrWhiteSpace(this.subText) ? string.Empty : this.subText;

                if (this.isRecent)
                {
                    this.NotifyContentChanged();
                    this.isRecent = false;
                }

                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
                // no-op
            }
            catch (Exception exception)
            {
                // Other failures are logged and leave the visibility as it was before this
                // refresh.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }
            finally
            {
                if (entered)
                {
                    this.updateSemaphore.Release();
                }
            }
        }

        /// <inheritdoc/>
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();

            // Stops further TextWrapper messages from queuing refreshes on this instance.
            this.sharedMessenger.Value.Unregister<TextWrapper>(this);
        }
    }
}
