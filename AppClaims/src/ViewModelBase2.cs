namespace App.Claims
{
    /// <summary>
    /// Claim step view model that reports to an analytics tracker.
    /// </summary>
    public abstract class ViewModelBase2<TStep> : WizardStepBase<TStep> where TStep : WizardStepBase<TStep>
    {
        protected ViewModelBase2(Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ClaimFlowContext> claimFlowContext)
            : base(new Lazy<IAnalyticsService>(() => analyticsTracker.Value), claimFlowContext)
        {
        }
    }
}
