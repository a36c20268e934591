/*
 * Runs a consent flow. It logs a launch event, asks the identity API to open a consent session,
 * lets a subclass show the consent page, and then waits for the server's final status. A completed
 * status fetches an authorize state and launches the connected care site with it. An error status
 * or a thrown exception ends in one of three error dialogs. A wait dialog covers each server call,
 * and one cancellation token is passed through every step.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.ConnectedCare;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Refit;

    /// <summary>
    /// Implements a presenter for the CC Consent flow ("Electronic Pharmacy")
    /// </summary>
    internal abstract class ConsentCoordinator : IEPharmaPresenter
    {
        private const string ConsentCompleteUrl = "{0}://consent/complete";
        /// <summary>
        /// Built once per type. The same URI is sent to the server as the return URL and handed to
        /// the consent UI as the callback, so both sides use one end point for the flow.
        /// </summary>
        private static readonly Uri ConsentCompleteUri = new Uri(string.Format(ConsentCompleteUrl, AppResources.CallbackScheme));
        /// <summary>
        /// Each service is held as a Lazy, so none is created until the flow first reads its Value.
        /// </summary>
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IIdentityManagementApi> identityManagementApi;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IAuthenticationService2> authenticationService;
        private readonly Lazy<IAuthenticatedAppLauncher> appLauncher;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsentCoordinator"/> class.
        /// </summary>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="identityManagementApi">The identity management API.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="authenticationService">The authentication service.</param>
        /// <param name="appLauncher">The authenticated app launcher.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        protected ConsentCoordinator(
            Lazy<ILoggingService> loggingService,
            Lazy<IIdentityManagementApi> identityManagementApi,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAuthenticationService2> authenticationService,
            Lazy<IAuthenticatedAppLauncher> appLauncher,
            Lazy<MembershipService> membershipService,
            Lazy<IAnalyticsTracker> analyticsTracker)
        {
            this.loggingService = loggingService;
            this.identityManagementApi = identityManagementApi;
            this.dialogService = dialogService;
            this.authenticationService = authenticationService;
            this.appLauncher = appLauncher;
            this.membershipService = membershipService;
            this.analyticsTracker = analyticsTracker;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ConsentCoordinator"/> class.
        /// </summary>
        ~ConsentCoordinator()
        {
            // The finalizer path passes false, so subclasses skip managed cleanup when disposal
            // was never requested.
            this.Dispose(false);
        }

        /// <summary>
        /// Presents the Consent UI.
        /// </summary>
        /// <returns>A task that completes when the flow has finished.</returns>
        public async Task PresentEPharmaAsync()
        {
            // The launch event carries the postcode and the membership product values that
            // DoctorsData collects, whichever of them are present.
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConsentLaunch, this.DoctorsData(), false, true, null);

            // Stays null unless the general catch runs. CompleteConsentFlowAsync picks the general
            // error message when it is null.
            Exception exception = null;
            bool cancel = false;
            var tokenSource = new CancellationTokenSource();
            try
            {
                await this.dialogService.Value.ShowWaitAsync().ConfigureAwait(false);

                // A status other than Completed or Error leaves cancel false, so the flow ends
                // with no dialog.
                var status = await this.ResolveSessionAsync(tokenSource.Token).ConfigureAwait(false);
                if (status == ConsentStatus.Completed)
                {
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConsentSuccess, this.GetGeographicalDataParameters(), false, true, null);
                    // A false result means no authorize state was available. Cancel becomes true
                    // with a null exception, which leads to the general error message.
                    cancel = !await this.ShowBrowserTabAsync(tokenSource.Token).ConfigureAwait(false);
                }
                else if (status == ConsentStatus.Error)
                {
                    cancel = true;
                    // The shared token is cancelled once the error is known. Cancel is already
                    // true, so the general error message follows after the wait dialog is
                    // dismissed.
                    tokenSource.Cancel(throwOnFirstException: true);
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConsentError, new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(AnalyticsEvents.ErrorKey, status.ToString()),
                    }, false, false, null);
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception e)
            {
                // This catch receives any exception other than InvalidOperationException, such as
                // OperationCanceledException from a cancelled token or ApiException from the API.
                // It is kept so the final dialog can depend on its type.
                cancel = true;
                exception = e;
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConsentError, new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.ErrorKey, e.Message),
                }, false, false, null);
                await this.loggingService.Value.LogHandledExceptionAsync(e).ConfigureAwait(false);
            }
            finally
            {
                // Runs on every path, so the token is released and the wait dialog dismissed even
                // when ResolveSessionAsync has already dismissed it.
                tokenSource.Dispose();
                await this.dialogService.Value.DismissWaitAsync().ConfigureAwait(false);
            }

            // The error dialog is shown only after the wait dialog is gone.
            if (cancel)
            {
                await this.CompleteConsentFlowAsync(exception).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Clean up and release managed resources.
        /// </summary>
        public void ReleaseResources()
        {
            // ReleaseResources is the managed disposal path.
            this.Dispose(true);
            // Suppressing finalization stops the finalizer from calling Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Presents the consent request UI.
        /// </summary>
        /// <param name="sessionId">Consent session identifier.</param>
        /// <param name="accessToken">Current access token, if any.</param>
        /// <param name="consentUrl">URL of the consent page.</param>
        /// <param name="callback">Callback URI.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A task that completes when the consent UI has been handled.</returns>
        protected abstract Task ShowConsentRequestAsync(string sessionId, string accessToken, string consentUrl, Uri callback, CancellationToken cancellationToken);

        /// <summary>
        /// Clean up and release managed resources.
        /// </summary>
        /// <param name="disposing">Indicates whether to release managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        private async Task<bool> ShowBrowserTabAsync(CancellationToken cancellationToken)
        {
            // Cancellation is checked before the authentication service is contacted.
            cancellationToken.ThrowIfCancellationRequested();

            var authorizeState = await this.authenticationService.Value.GetAuthorizeStateWithTokenHintAsync(cancellationToken).ConfigureAwait(false);

            if (authorizeState is null)
            {
                return false;
            }

            // If the item or its URL is null, baseAddress is null. The Uri constructor then throws
            // ArgumentNullException, which reaches the general catch in PresentEPharmaAsync and
            // shows the "something went wrong" dialog.
            var myBravavelItems = this.membershipService.Value.GetEPharmaConnectedCareItem();
            var baseAddress = myBravavelItems?.ConnectedCareUrl;

            // The authorize state and the site address are passed to the launcher together.
            await this.appLauncher.Value.LaunchAuthenticatedAppAsync(authorizeState, new Uri(baseAddress)).ConfigureAwait(false);

            return true;
        }

        private List<KeyValuePair<string, string>> DoctorsData()
        {
            // The result starts with the postcode list, so it holds up to three entries in this
            // order: postcode, package name, product subcategory. Each entry is added only when
            // its value is non-empty.
            List<KeyValuePair<string, string>> analyticParams = this.GetGeographicalDataParameters();

            Membership2 member = this.membershipService.Value.Membership;

            string packageName = member?.Cover?.PackageName;

            if (!string.IsNullOrEmpty(packageName))
            {
                analyticParams.Add(new KeyValuePair<string, string>(AnalyticsEvents.ProductCategoryKey, packageName));
            }

            var productSubCategory = this.membershipService.Value.ProductSubCategoryAnalyticsValue;

            if (!string.IsNullOrEmpty(productSubCategory))
            {
                analyticParams.Add(new KeyValuePair<string, string>(AnalyticsEvents.ProductSubcategoryAnalyticsKey, productSubCategory));
            }

            return analyticParams;
        }

        private List<KeyValuePair<string, string>> GetGeographicalDataParameters()
        {
            var analyticParams = new List<KeyValuePair<string, string>>();
            // Only the first address is read. A null anywhere in the chain, or an empty address
            // list, gives null, and the list stays empty.
            var postalCode = this.membershipService.Value.Membership?.ContactInformation?.Addresses?.FirstOrDefault()?.PostCode;

            if (!string.IsNullOrEmpty(postalCode))
            {
                analyticParams.Add(new KeyValuePair<string, string>(AnalyticsEvents.PostCodeKey, postalCode));
            }

            return analyticParams;
        }

        private async Task CompleteConsentFlowAsync(Exception exception)
        {
            // Null means a status-driven failure, so the general message is shown. An ApiException
            // asks the user to try again. Any other exception gets the shared "something went
            // wrong" dialog.
            if (exception is null)
            {
                await this.dialogService.Value.ShowMessage(AppResources.BcdGeneralErrorMessage, AppResources.BcdGeneralErrorMessageTitle);
            }
            else if (exception is ApiException)
            {
                await this.dialogService.Value.ShowMessage(AppResources.PleaseTryAgain, AppResources.GenericErrorDialogTitle);
            }
            else
            {
                await MessageDialogExtensions.ShowSomethingWentWrongAsync(this.dialogService, true);
            }
        }

        /// <summary>
        /// Waits for the server to report the outcome for the same session id that opened the
        /// consent page.
        /// </summary>
        private async Task<ConsentStatus> WaitForConsentAsync(string requestId, CancellationToken cancellationToken)
        {
            var status = await this.identityManagementApi.Value
                .CompleteConsentRequestAsync(requestId, cancellationToken)
                .ConfigureAwait(false);

            return status;
        }

        private async Task<ConsentSession> RequestConsentAsync(EPharmaState appDescriptor, CancellationToken cancellationToken)
        {
            // The caller passes EPharmaState.Unspecified as the app name. The return URL is the
            // shared completion URI.
            var requestDetails = new ConsentRequest()
            {
                ConnectedAppName = appDescriptor,
                ReturnUrl = ConsentCompleteUri.AbsoluteUri,
            };

            return await this.identityManagementApi.Value.InitiateConsentRequestAsync(requestDetails, cancellationToken).ConfigureAwait(false);
        }

        private async Task<ConsentStatus> ResolveSessionAsync(CancellationToken cancellationToken)
        {
            ConsentSession consentDetails = null;
            try
            {
                // create session.
                consentDetails = await this.RequestConsentAsync(EPharmaState.Unspecified, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A failure to open the session is logged as a request error and reported as Error
                // rather than rethrown. The caller then shows the general message with a null
                // exception.
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConsentRequestError, new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.ErrorKey, e.Message),
                }, false, false, null);

                // The wait dialog is dismissed before returning, so the error dialog does not
                // appear beneath it.
                await this.dialogService.Value.DismissWaitAsync().ConfigureAwait(false);
                return ConsentStatus.Error;
            }

            // Dismissed here so the wait dialog does not cover the consent UI.
            await this.dialogService.Value.DismissWaitAsync().ConfigureAwait(false);

            if (consentDetails is null)
            {
                // A null session is treated as consent already given. The consent page is skipped
                // and the flow goes straight to the browser launch.
                return ConsentStatus.Completed;
            }

            // If no token details are returned, the consent UI receives a null access token.
            BffApiTokenDetails details = await this.authenticationService.Value.GetCurrentBffApiTokenDetailsAsync(cancellationToken).ConfigureAwait(false);

            // Cancellation is checked again before any UI is shown.
            cancellationToken.ThrowIfCancellationRequested();

            // present consent screen.
            await this.ShowConsentRequestAsync(consentDetails.SessionId, details?.AccessToken, consentDetails.ConsentUrl, ConsentCompleteUri, cancellationToken).ConfigureAwait(false);

            // The wait dialog returns while the final status is awaited. The finally block in
            // PresentEPharmaAsync dismisses it.
            await this.dialogService.Value.ShowWaitAsync().ConfigureAwait(false);

            // await response.
            var status = await this.WaitForConsentAsync(consentDetails.SessionId, cancellationToken).ConfigureAwait(false);
            return status;
        }
    }
}
