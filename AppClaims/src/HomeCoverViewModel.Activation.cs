/*
 * Handles a view model's activation and home-screen actions. It checks payment permission and a
 * card feature flag, and runs an activation sequence that pauses, refreshes, registers messages
 * and refreshes benefits. It also opens or installs the digital card, navigates to the main page,
 * loads a messaging toggle and shows a main-page form.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
{
    private async Task<bool> HasPaymentAccessAsync()
    {
        // Returns false without reading Permissions while the timing source is not ready.
        if (!await this.coverTiming.Value.IsReadyAsync())
            return false;
        return this.coverTiming.Value.Permissions.HasFlag(SecurityPermissions.AccessPayment);
    }

    private async Task ActivateAsync()
    {
        // Holds the return value of RegisterMessages2; if that is false, or an earlier step threw,
        // the finally block registers again.
        bool registered = false;
        try
        {
            try
            {
                await this.PauseAsync();
                await this.RefreshAsync();
                registered = this.RegisterMessages2();
                await this.benefitsSource.Value.RefreshAsync();
            }
            catch (Exception ex)
            {
                // An exception from any step is logged and swallowed, so later steps in the try
                // block are skipped but the method does not throw.
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }
        finally
        {
            if (!registered)
                this.RegisterMessages2();
            // Runs on every path, so initLock is released even when activation failed.
            this.initLock.Release();
        }
    }

    private async Task<bool> IsCardFeatureOnAsync()
    {
        return await this.coverDataSource.Value.IsFeatureOnAsync(CardFeature.Flag2048, false);
    }

    private async void OnTimerElapsed(ServiceEntry2 timerResult, bool offlineDataPreLoaded)
    {
        await this.WaitForReadyAsync().ConfigureAwait(false);
    }

    private async Task SetUpDigitalCardAsync(bool openCard)
    {
        // A true result opens the installed card; false logs the install event and starts
        // installation.
        this.IsPassAdded = await this.benefitsSource.Value.IsDigitalCardInstalledAsync();
        if (this.IsPassAdded)
        {
            await this.benefitsSource.Value.OpenDigitalCardAsync(openCard, true);
        }
        else
        {
            this.coverStateSource.Value.LogEvent(AnalyticsEvents.DigitalCardInstallStarted, null, false, false, null);
            await this.benefitsSource.Value.InstallDigitalCardAsync();
        }
    }

    private async void NavigateToMainPage(bool delayEnabled)
    {
        // Does nothing when delayEnabled is false.
        if (!delayEnabled)
            return;
        this.coverStateSource.Value.LogEvent(AnalyticsEvents.HomeNavigated, null, false, false, null);
        ((NavigationService) this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(12739), false);
        // Waits 100 ms after navigation before loading items.
        await Task.Delay(100);
        await this.LoadItemsAsync();
    }

    private async void LoadMessagingToggle()
    {
        this.IsMessagingToggledOn = await this.digitalCardService.Value.IsFeatureOnAsync();
    }

    private async void ShowMainPageForm()
    {
        await this.extrasCatalog.Value.ShowFormAsync(true, null, this.extrasCatalog.Value.GetValueForPageMain());
        this.LogEvent(AnalyticsEvents.MainPageShown, Array.Empty<KeyValuePair<string, string>>());
    }
}
