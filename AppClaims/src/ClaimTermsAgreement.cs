/*
 * Supplies the claim terms text for the current flow type, asks the user to accept it through a
 * confirm/cancel dialog, and logs an analytics event when the terms are shown; each service is
 * created only on first use through its Lazy wrapper.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims;

public sealed class ClaimTermsAgreement : WizardStepBase<ClaimTermsAgreement>, ITermsStep, IClaimFlowStep
{
	private readonly Lazy<ITermsProvider> termsProvider;

	private readonly Lazy<IDialogService> dialogService;

	private readonly Lazy<IAnalyticsService> analyticsService;

	public ClaimTermsAgreement(Lazy<ITermsProvider> termsProvider, Lazy<IAnalyticsService> analyticsService, Lazy<IClaimFlowService> claimFlowService, Lazy<IDialogService> dialogService)
		: base(analyticsService, claimFlowService)
	{
		this.termsProvider = termsProvider;
		this.dialogService = dialogService;
		this.analyticsService = analyticsService;
	}

	/// <summary>
	/// Looked up on every read, so a change to the flow type yields that flow's terms.
	/// </summary>
	public string TermsAndConditions => termsProvider.Value.GetTermsAndConditionsForFlow(ClaimFlow.FlowType);

	public async Task<bool> ConfirmAgreementWithTermsAndConditionsAsync()
	{
		// The dialog reports its answer through a callback, so this source turns it into an
		// awaitable result.
		TaskCompletionSource<bool> wrapper = new TaskCompletionSource<bool>();
		await dialogService.Value.ShowMessage(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimScreenAcceptTermsDialogMessage, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimScreenAcceptTermsDialogTitle, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimScreenAcceptTermsConfirmButton, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimScreenAcceptTermsCancelButton, (bool accepted) =>
		{
			wrapper.SetResult(accepted);
		});
		// Completes only after the callback has run, with true for confirm and false for cancel.
		return await wrapper.Task;
	}

	public void LogTermsShown()
	{
		analyticsService.Value.LogEvent(StringTable.Text114);
	}
}
