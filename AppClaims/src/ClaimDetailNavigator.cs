using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models;
using Claim = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims;

/// <summary>
/// Implements methods to start the claims module.
/// </summary>
internal sealed class ClaimDetailNavigator : IClaimNavigation2
{
    /// <summary>
    /// Both dependencies are resolved lazily, on the first navigation rather than at construction.
    /// </summary>
    private readonly Lazy<INavigationService> rootNavigation;
    private readonly Lazy<IMainThreadDispatcher> mainThreadService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimDetailNavigator"/> class.
    /// </summary>
    /// <param name="rootNavigation">Navigation service used to show the claim detail screen.</param>
    /// <param name="mainThreadService">The main thread service.</param>
    public ClaimDetailNavigator(Lazy<INavigationService> rootNavigation, Lazy<IMainThreadDispatcher> mainThreadService)
    {
        this.rootNavigation = rootNavigation;
        this.mainThreadService = mainThreadService;
    }

    /// <summary>
    /// Naviagtes to Claim detail.
    /// </summary>
    /// <param name="claim">Claim object.</param>
    /// <param name="suffix">Optional suffix id.</param>
    /// <param name="navigatedFromHistory">Navigation is coming from history page.</param>
    /// <returns>task.</returns>
    [SuppressMessage("SonarQube", "S3358: Ternary operators should not be nested", Justification = "Reviewed. No need to fix.")]
    public async Task NavigateToClaimDetailAsync(
        ClaimHeader claim,
        int? suffix = null,
        bool navigatedFromHistory = false)
    {
        // With no claim there is nothing to show, so the call completes without navigating.
        if (claim is null)
        {
            return;
        }

        // Submitted, paid and processed claims show the tracking title; receipts requested gets
        // its own title; manual assessment and receipts received count as under review; any other
        // status falls through to the closed title.
        var title =
            claim.Status == Claim.Status.Submitted ||
            claim.Status == Claim.Status.Paid ||
            claim.Status == Claim.Status.Processed ? AppResources.TrackClaimTitle :
            claim.Status == Claim.Status.ReceiptsRequested ? AppResources.ClaimsRequestForReceiptsTitle :
            (claim.Status == Claim.Status.ReferredForManualAssessment || claim.Status == Claim.Status.ReceiptsReceived)
            ? AppResources.ClaimsUnderReviewTitle
            : AppResources.ClaimsClosedTitle;

        // Navigation is marshalled onto the main thread, since the screen change may be requested
        // from a background continuation.
        await this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
        {
            // The resolved title is the navigation target, and the claim, suffix and history flag
            // travel with it as parameters.
            this.rootNavigation.Value.NavigateTo(title, new ClaimNavigation
            {
                Claim = claim,
                Suffix = suffix,
                NavigatedFromHistory = navigatedFromHistory,
            });
        }).ConfigureAwait(true);
    }
}
