/*
 * Supplies the terms text for a claim wizard step and asks the user to accept those terms. Both
 * text properties read from a lazily resolved terms provider on every access. The confirm method
 * shows an accept/decline dialog and turns its callback into an awaitable result. The view method
 * logs an analytics event through its own analytics service.
 */
namespace App.Claims
{
    public sealed class ClaimTermsConfirmer : WizardStepBase<ClaimTermsConfirmer>, ITermsStep, IClaimFlowStep
    {
        private readonly System.Lazy<ITermsProvider> _termsProvider;

        private readonly System.Lazy<IDialogService> _dialogService;

        private readonly System.Lazy<IAnalyticsService> _analyticsService;

        /// <summary>
        /// The base class receives baseAnalyticsService, while analyticsService is kept here for
        /// RecordTermsView, so the two may be different instances.
        /// </summary>
        public ClaimTermsConfirmer(System.Lazy<ITermsProvider> termsProvider, System.Lazy<IAnalyticsService> baseAnalyticsService, System.Lazy<IClaimFlowService> claimFlowService, System.Lazy<IDialogService> dialogService, System.Lazy<IAnalyticsService> analyticsService)
            : base(baseAnalyticsService, claimFlowService)
        {
            _termsProvider = termsProvider;
            _dialogService = dialogService;
            _analyticsService = analyticsService;
        }

        public string ImportantInformation
        {
            get
            {
                // Reading Value creates the provider on first use, so nothing is resolved until
                // this text is needed.
                return this._termsProvider.Value.OshcClaimImportantInformation;
            }
        }

        public string TermsAndConditions
        {
            get
            {
                return this._termsProvider.Value.OshcClaimTermsAndConditions;
            }
        }

        public async System.Threading.Tasks.Task<bool> ConfirmAgreementWithTermsAndConditionsAsync()
        {
            // The dialog reports its answer through a callback, so this source adapts it to a
            // task: true on confirm, false on decline.
            System.Threading.Tasks.TaskCompletionSource<bool> completionSource = new System.Threading.Tasks.TaskCompletionSource<bool>();
            await this._dialogService.Value.ShowMessage(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OshcClaimScreenAcceptTermsDialogMessage, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OshcClaimScreenAcceptTermsDialogTitle, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OshcClaimScreenAcceptTermsConfirmButton, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.DeclineButton, (accepted) => completionSource.SetResult(accepted));
            // The returned task stays pending until the dialog invokes the callback.
            return await completionSource.Task;
        }

        public void RecordTermsView()
        {
            // Logs a fixed event name with no parameters.
            this._analyticsService.Value.LogEvent(StringTable.Text114, null, false, false, null);
        }
    }
}
