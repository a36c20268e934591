/*
 * A home-screen tile for extras that shows the last extra claim value when both a remote feature
 * flag and an extras-usage permission allow it. The constructor subscribes to claims-updated
 * messages and then starts initialization. Each message caches the new amount and reruns the
 * detail update on a background task. UpdateDetailsAsync cancels any earlier run, lets one run at
 * a time through a one-slot semaphore, fetches statistics only when no amount is cached, and
 * writes label, value and visibility into the shared HomeScreenItem.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;

#nullable enable
namespace App.Claims
{
  public sealed class ExtrasHomeItem : HomeScreenViewModelBase, AlertingItem
  {
    private readonly Lazy<IRemoteConfiguration> _remoteConfiguration;
    private readonly Lazy<IClaimsStatisticsService> _claimsStatisticsService;
    private readonly Lazy<ISharedMessenger> _sharedMessenger;
    /// <summary>
    /// Cached amount. Null means not loaded, so the next update fetches statistics. A
    /// claims-updated message overwrites it directly.
    /// </summary>
    private decimal? _extrasRemainingAmount;
    private CancellationTokenSource? _updateCancellation;
    /// <summary>
    /// One slot, so only one update body runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _updateLock = new(1);
    private readonly HomeScreenItem _extrasHomeScreenItem = new(HomeScreenItemType.Standard)
    {
      Title = AppResources.MainMenuExtrasTitle,
      Description = AppResources.MainMenuExtrasSubtitle,
      TileIcon = new HomeScreenIcon?(HomeScreenIcon.Extras),
      OrderSequence = new HomeScreenOrder?(HomeScreenOrder.Extras)
    };

    public ExtrasHomeItem(
      Lazy<MembershipService> membershipService,
      Lazy<INavigationService> navigationService,
      Lazy<IRemoteConfiguration> remoteConfiguration,
      Lazy<IClaimsStatisticsService> claimsStatisticsService,
      Lazy<ISharedMessenger> sharedMessenger,
      Lazy<ILoggingService> loggingService)
      : base(membershipService, navigationService, sharedMessenger, loggingService)
    {
      this._remoteConfiguration = remoteConfiguration;
      this._claimsStatisticsService = claimsStatisticsService;
      this._sharedMessenger = sharedMessenger;
      this.SubscribeToClaimsUpdated();
      this.StartInitialization();
    }

    protected override string PrimaryNavigationPath
    {
      get => ResourceStrings.GetString(16352);
    }

    public override HomeScreenItem HomeScreenItem => this._extrasHomeScreenItem;

    public override async Task AddActionsIfNeededAsync()
    {
      await base.AddActionsIfNeededAsync().ConfigureAwait(false);
      // An action that is already set is kept rather than replaced.
      if (this.HomeScreenItem.PrimaryNavigationAction != null)
        return;
      this.HomeScreenItem.PrimaryNavigationAction = new Action(this.NavigateToExtras);
    }

    protected override async Task UpdateDetailsAsync()
    {
      // Cancelling the previous source stops an older run. If it is still waiting, WaitAsync
      // throws. If it is running, it stops at its next ThrowIfCancellationRequested check.
      this._updateCancellation?.Cancel();
      this._updateCancellation = new CancellationTokenSource();
      CancellationToken token = this._updateCancellation.Token;
      // Release happens only after WaitAsync succeeded. Releasing without the lock would raise the
      // count to two and let two updates overlap.
      bool lockTaken = false;
      try
      {
        await this._updateLock.WaitAsync(token).ConfigureAwait(false);
        lockTaken = true;
        // A newer call may have cancelled this one while it waited for the lock.
        token.ThrowIfCancellationRequested();
        bool hasPermissionToExtrasFunctionalityAccess = this.LazyDataService.Value.Permissions.HasFlag(SecurityPermissions.AccessExtrasUsage);
        bool extrasFeatureFlagEnabled = await this._remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag1, true).ConfigureAwait(false);
        // Hiding returns early and leaves the cached amount and the previous sub-information
        // unchanged.
        if (!extrasFeatureFlagEnabled || !hasPermissionToExtrasFunctionalityAccess)
        {
          this.IsVisible = false;
          return;
        }
        if (!this._extrasRemainingAmount.HasValue)
        {
          ClaimSnapshot? claimsSummary = await this._claimsStatisticsService.Value.GetStatisticsAsync().ConfigureAwait(false);
          token.ThrowIfCancellationRequested();
          // A null snapshot leaves the amount null, so a later update tries the fetch again.
          this._extrasRemainingAmount = claimsSummary?.LastExtraClaimValue;
        }
        // For example, 12.50 shows the label and its currency string. Zero or null clears both
        // texts and hides the sub-information, but the tile stays visible.
        if (this._extrasRemainingAmount.HasValue && this._extrasRemainingAmount.GetValueOrDefault() > 0M)
        {
          this.HomeScreenItem.SubText = AppResources.MainMenuExtrasLabel;
          this.HomeScreenItem.SubValue = this._extrasRemainingAmount.Value.ToCurrencyString();
          this.HomeScreenItem.HideSubInformation = false;
        }
        else
        {
          this.HomeScreenItem.SubText = string.Empty;
          this.HomeScreenItem.SubValue = string.Empty;
          this.HomeScreenItem.HideSubInformation = true;
        }
        this.IsVisible = true;
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception ex)
      {
        // Other failures are logged and not rethrown, so visibility keeps its previous value.
        await this.LazyLoggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
      }
      finally
      {
        if (lockTaken)
          this._updateLock.Release();
      }
    }

    protected override void UnregisterMessage()
    {
      base.UnregisterMessage();
      this._sharedMessenger.Value.Unregister<ClaimsUpdatedMessage>(this);
    }

    private void OnClaimsUpdated(object sender, ClaimsUpdatedMessage message)
    {
      // With the cache set, the following update skips the statistics fetch. A null value here
      // makes it fetch instead.
      this._extrasRemainingAmount = message.Summary.LastExtraClaimValue;
      // The task is not awaited. Errors and cancellation are handled inside UpdateDetailsAsync.
      Task.Run(new Func<Task>(this.ReloadDetailsAsync)).ConfigureAwait(false);
    }

    private void SubscribeToClaimsUpdated()
    {
      this._sharedMessenger.Value.Register<ClaimsUpdatedMessage>(this, new Action<object, ClaimsUpdatedMessage>(this.OnClaimsUpdated));
    }

    private void NavigateToExtras()
    {
      ((NavigationService) this.LazyNavigationService.Value).NavigateTo(ResourceStrings.GetString(16376));
    }

    private async Task ReloadDetailsAsync()
    {
      await this.UpdateDetailsAsync();
    }
  }
}
