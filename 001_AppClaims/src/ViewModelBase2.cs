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

        // The other version's scrambled names of the validation calls of WizardStepBase.
        protected void knocedlhxtch(System.Linq.Expressions.Expression<Func<TStep, object>> property, Func<TStep, bool> method, string message) => this.AddValidationRule(property, method, message);

        protected bool knocedlhxtck(System.Linq.Expressions.Expression<Func<TStep, object>> property, bool notify) => this.ValidatePropertyWithNotify(property, notify);
    }
}
