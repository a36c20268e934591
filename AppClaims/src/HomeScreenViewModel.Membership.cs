/*
 * Sets the home screen's visibility properties from a membership's permission bits and feature
 * flags, and on iOS decides whether to navigate to a policy prompt. LoadMembershipAsync reads the
 * current membership and card from CoverStartLazy, clears the screen when there is no membership,
 * and otherwise runs ApplyMembershipAsync alongside the cover, card and premium loaders before
 * refreshing hospital cover. RefreshAsync is independent of that path; it keeps its pending check
 * in the shared loadCancellation field, so a newer call cancels an older one.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims;

public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
{
    /// <summary>
    /// Resolve visibility for field and/or badged content.
    /// </summary>
    /// <param name="membership">The membership to resolve visibility for.</param>
    /// <returns>An awaitable Task.</returns>
    private async Task ApplyMembershipAsync(MembershipInfo membership)
    {
        // A null membership returns early and leaves every visibility property at its previous
        // value.
        if (membership == null)
        {
            return;
        }

        var permissions = membership.Permissions;
        // The four flag lookups start together and are awaited as a group, so the later individual
        // awaits finish without further waiting.
        var premiumFlagTask = CoverServiceLazy.Value.IsFeatureOnAsync(CardFlags.Virtual, true);
        var lifetimeCoverFlagTask = CoverServiceLazy.Value.IsFeatureOnAsync(CardFlags.Physical, true);
        var ageDiscountFlagTask = ProviderServiceLazy.Value.IsFeatureOnAsync();
        var walletFlagTask = CoverServiceLazy.Value.IsFeatureOnAsync(CardFlags.Wallet, true);
        await Task.WhenAll(premiumFlagTask, lifetimeCoverFlagTask, ageDiscountFlagTask, walletFlagTask);

        // Each of these properties depends on a single permission bit and on no feature flag.
        ShowPremium = permissions.HasFlag(SecurityPermissions.FieldPremium);
        ShowFamilyType = permissions.HasFlag(SecurityPermissions.FieldFamilyType);
        ShowCoverUntil = permissions.HasFlag(SecurityPermissions.FieldCoverUntil);
        ShowMemberSince = permissions.HasFlag(SecurityPermissions.FieldMemberSince);
        ShowLastPaymentReceived = permissions.HasFlag(SecurityPermissions.FieldLastPaymentReceivedDate);
        ShowGovernmentRebate = permissions.HasFlag(SecurityPermissions.ChangeRebateTier);
        ShowLifetimeHealthCover = permissions.HasFlag(SecurityPermissions.FieldLifetimeHealthCoverLoading);
        ShowPayments = permissions.HasFlag(SecurityPermissions.AccessPayment);

        ShowAgeBasedDiscount = await premiumFlagTask;

        IsMessagingToggledOn = await ageDiscountFlagTask;

        // The cohort lookup only runs when ValidateAsync returns true; otherwise
        // IsInDomesticGpCohort keeps its earlier value and no event is logged.
        if (await ValidateAsync())
        {
            IsInDomesticGpCohort = await CoverStartLazy.Value.IsInDomesticGpPilotCohortAsync();

            if (IsInDomesticGpCohort)
            {
                analyticsService.Value.LogEvent(StringTable.Text154, BuildAnalyticsParameters(), false, true, null);
            }
        }

        var cover = membership.Cover;
        if (cover != null)
        {
            var covered = await lifetimeCoverFlagTask;

            var isHospitalOnly = MembershipExtensions.IsHospitalOnlyCover(cover);
            var isOverseasStudent = cover.IsOverseasStudent;

            // All four conditions must hold; for example, hospital-only cover hides extras usage
            // even when the flag is on and the permission is granted.
            ShowExtrasUsage = covered
                && permissions.HasFlag(SecurityPermissions.AccessExtrasUsage)
                && !isHospitalOnly
                && !isOverseasStudent;
        }
        else
        {
            ShowExtrasUsage = false;
        }
    }

    /// <summary>
    /// Loads the membership, cover, card and premium details shown on the screen.
    /// </summary>
    /// <returns>An awaitable Task.</returns>
    private async Task LoadMembershipAsync()
    {
        var membership = CoverStartLazy.Value.Membership;
        // Without a membership the displayed data is cleared and the card, cover and premium
        // loading below is skipped.
        if (membership == null)
        {
            await ClearMembershipData();
            return;
        }

        var card = CoverStartLazy.Value.Card;
        var coverType = await CoverStartLazy.Value.GetCoverTypeAsync();
        // The four loaders run concurrently, and hospital cover is refreshed only after all of
        // them have finished.
        await Task.WhenAll(
            ApplyMembershipAsync(membership),
            ApplyCoverDetails(membership, coverType),
            InitialiseAsync(card),
            ApplyPremiumDetails(membership.MembershipPaymentDetails));
        await RefreshHospitalCoverAsync();
        // GoBackAsync runs on the thread pool and is not awaited, so this method returns without
        // waiting for it.
        _ = Task.Run(() => GoBackAsync());
    }

    /// <summary>
    /// Shows the policy prompt when the stored preferences allow it.
    /// </summary>
    /// <param name="forceRefresh">Show the prompt regardless of the stored preferences.</param>
    /// <returns>A task.</returns>
    private async Task RefreshAsync(bool forceRefresh = false)
    {
        // Other platforms return without doing anything.
        if (DetailsServiceLazy.Value.Platform == Platform.IOS)
        {
            // Cancelling the previous token stops an older check, and each await below is followed
            // by a token check so a superseded run exits before it can navigate.
            loadCancellation?.Cancel();
            loadCancellation = new CancellationTokenSource();
            var token = loadCancellation.Token;

            try
            {
                var policy = await SettingsStoreLazy.Value.GetCurrentPolicyAsync(token);

                token.ThrowIfCancellationRequested();

                if (policy != null)
                {
                    var hasBeenShown = await MembersServiceLazy.Value.GetBoolAsync(StringTable3.GetString(44024), policy);
                    token.ThrowIfCancellationRequested();

                    // A missing stored value counts as not shown.
                    if (hasBeenShown.GetValueOrDefault() && !forceRefresh)
                    {
                        return;
                    }

                    var lastShown = await MembersServiceLazy.Value.GetDateTimeAsync(StringTable3.GetString(43943), policy);
                    token.ThrowIfCancellationRequested();

                    // DateTime.Today is midnight, so with a seven-day interval, a prompt last
                    // shown three days ago is skipped, while one shown eight days ago continues.
                    if (lastShown.HasValue && lastShown.Value.Add(RetryInterval) >= DateTime.Today && !forceRefresh)
                    {
                        return;
                    }

                    // A cancellation during this delay throws OperationCanceledException, which
                    // the catch below absorbs.
                    await Task.Delay(100, token);
                    token.ThrowIfCancellationRequested();
                    ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(43859));
                }
            }
            catch (OperationCanceledException)
            {
                // The check was superseded by a newer one.
            }
        }
    }
}
