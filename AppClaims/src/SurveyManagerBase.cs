namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Core.Logging;
    using Bravavel.Core.Networking.Api;
    using Bravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Logging;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using Bravavel.Mobile.MyBravavel.Core.Services.Device;
    using Bravavel.Mobile.MyBravavel.Core.Services.Logging;

    /// <summary>
    /// Shared survey flow: fetches and caches SDK credentials, tags surveys with visitor and
    /// session details, shows forms behind a wait indicator, and logs survey analytics. Subclasses
    /// supply the SDK calls, survey type and configuration key.
    /// </summary>
    public abstract class SurveyManagerBase : IObvetraSurvey
    {
        private const string TealiumVisitorIdKey = "tealium_visitor_id";
        private const string TealiumSessionIdKey = "tealium_session_id";
        private const string EnvironmentKey = "environment";
        private const string FunctionKey = "function";
        private const string PaymentSuccessfulValue = "Payment Successful";
        private const string PageKey = "page";
        private const string DirectDebitPageValue = "Direct Debit";
        private const string OneOffPageValue = "One-off";
        private const string MainPageValue = "Main";
        private const string DirectDebitConfirmationPageValue = "Direct Debit Confirmation";
        private const string OneOffConfirmationPageValue = "One off Confirmation";
        private const string RatingPageValue = "Rating";

        private readonly Lazy<IFeedbackApi> feedbackApi;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<ICacheService2> cacheService;

        private CancellationTokenSource cancellationTokenSource;
        private bool isSurveyEnabled;
        private string alwaysOnSurveyId;

        protected abstract string SurveyType { get; }

        protected abstract ConfigurationKeys AlwaysOnFormKey { get; }

        public string AlwaysOnSurveyId
        {
            get
            {
                return this.alwaysOnSurveyId;
            }

            protected set
            {
                this.alwaysOnSurveyId = value;
            }
        }

        /// <summary>
        /// Gets the current analytics visitor Id.
        /// </summary>
        private string VisitorId => this.analyticsService.Value.GetVisitorId();

        /// <summary>
        /// Gets the current analytics session Id.
        /// </summary>
        private string SessionId => this.analyticsService.Value.GetSessionId();

        public abstract void SetCustomParameter(string key, object value, bool persist);

        public abstract void SetCustomParameters(Dictionary<string, object> parameters, bool persist);

        public abstract void CloseEngagement();

        protected abstract Task<ServiceInfo> ShowFormAsync(string formId);

        protected abstract Task<ServiceInfo> InitialiseSdkAsync(string credentials);

        protected SurveyManagerBase(
            Lazy<IFeedbackApi> feedbackApi,
            Lazy<IConfigurationService> configurationService,
            Lazy<IDeviceService> deviceService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<ICacheService2> cacheService)
        {
            this.feedbackApi = feedbackApi;
            this.configurationService = configurationService;
            this.cacheService = cacheService;
            this.analyticsService = analyticsService;
            this.deviceService = deviceService;
            this.userFeedbackService = userFeedbackService;
        }

        /// <summary>
        /// Initialises the Obvetra SDK.
        /// </summary>
        /// <returns>An error if the initialisation fails.</returns>
        public async Task<ServiceInfo> InitialiseObvetraSdkAsync()
        {
            // A new initialisation cancels any credential fetch still running from an earlier
            // call, so only the latest request can complete the cache lookup.
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
            }

            this.cancellationTokenSource = new CancellationTokenSource();

            // Code 10011 means no connection; VerifyIfErrorAndShowAlertAsync skips the technical
            // issues dialog for it because callers show their own offline message.
            if (!this.deviceService.Value.HasInternetAccess())
            {
                return new ServiceInfo()
                {
                    ServiceCode = 10011
                };
            }

            // Null or empty here covers a failed fetch, a cancelled fetch and a missing token
            // alike, because GetStoredValueAsync and FetchTokenAsync turn every exception into
            // null.
            string obvetraSdkCredentialsAsString = await this.GetStoredValueAsync(this.cancellationTokenSource);
            if (string.IsNullOrEmpty(obvetraSdkCredentialsAsString))
            {
                return new ServiceInfo()
                {
                    ServiceCode = -1
                };
            }

            // The matched substring is stripped from the credentials before they reach the SDK.
            if (obvetraSdkCredentialsAsString.Contains(StringTable3.GetString(60805)))
            {
                obvetraSdkCredentialsAsString = obvetraSdkCredentialsAsString.Replace(StringTable3.GetString(60805), "");
            }

            ServiceInfo obvetraSdkInitialisationResult =
                await this.InitialiseSdkAsync(obvetraSdkCredentialsAsString);

            // A null result means the SDK initialised without error; only then is the always-on
            // form id loaded, and it is loaded once per instance.
            if (obvetraSdkInitialisationResult == null)
            {
                await this.LoadAlwaysOnSurveyIdAsync();
            }

            // Runs whether or not initialisation succeeded, and is not persisted, so the
            // parameters are set again on every initialisation.
            this.SetCustomParameters(new Dictionary<string, object>
            {
                { StringTable3.GetString(60827), this.VisitorId },
                { StringTable3.GetString(60790), this.SessionId },
                { StringTable3.GetString(60763), ObjectExtensions.GetNullMessage(this, true) }
            }, false);

            return obvetraSdkInitialisationResult;
        }

        /// <summary>
        /// Shows the obvetra form.
        /// </summary>
        /// <param name="showWebView">Default value <c>true</c>. When the parameter is true the SDK is initialised before the form is shown.</param>
        /// <param name="obvetraFormId">An optional formId that is used for displaying the form.</param>
        /// <param name="obvetraFormInvitationKey">An optional InvitationKey that can be used if the form requires it.</param>
        public async Task<ServiceInfo> ShowFormAsync(bool showWebView = true, string obvetraFormId = null, string obvetraFormInvitationKey = null)
        {
            // Cleared before the busy check, so even a call that returns early because a survey is
            // already showing resets this parameter.
            this.SetCustomParameter(StringTable3.GetString(60630), string.Empty, false);

            // Re-entry guard: while a survey is in progress a second call returns null, which
            // callers cannot tell apart from a successful show.
            if (this.isSurveyEnabled)
            {
                return null;
            }

            // Sets the busy flag and shows the wait indicator; every early return below must call
            // SetSurveyEnabledAsync(false) or the flag stays set and later calls are ignored.
            await this.SetSurveyEnabledAsync(true);

            if (!this.deviceService.Value.HasInternetAccess())
            {
                await this.SetSurveyEnabledAsync(false);
                await this.userFeedbackService.Value.ShowMessage(AppResources.ConnectToNetwork, AppResources.NoInternetConnection);
                return new ServiceInfo()
                {
                    ServiceCode = 10011
                };
            }

            if (showWebView)
            {
                ServiceInfo initialiseObvetraResult = await this.InitialiseObvetraSdkAsync();
                // Codes 10030 and 10032 are let through and the form is still shown; any other
                // non-null result aborts with an alert.
                if (initialiseObvetraResult != null && initialiseObvetraResult.ServiceCode != 10030 &&
                                                        initialiseObvetraResult.ServiceCode != 10032)
                {
                    await this.SetSurveyEnabledAsync(false);
                    await this.VerifyIfErrorAndShowAlertAsync(initialiseObvetraResult);
                    return initialiseObvetraResult;
                }
                else
                {
                    // Custom parameters are reinitialised when we call initialision with no data before the delay
                    // Below function will trigger the custom parameters again.
                    if (initialiseObvetraResult == null)
                    {
                        // After a fresh successful initialisation the SDK can reset custom
                        // parameters, so the wait lets that happen before the invitation key
                        // parameter below is set.
                        await Task.Delay(2000);
                    }
                }
            }

            // With no form id given, the always-on survey is used; this is null if initialisation
            // never succeeded in this instance.
            if (obvetraFormId == null)
            {
                obvetraFormId = this.AlwaysOnSurveyId;
            }

            // A missing invitation key is sent as an empty string so any value left from an
            // earlier form is overwritten.
            this.SetCustomParameter(StringTable3.GetString(60510), obvetraFormInvitationKey ?? string.Empty, false);

            // The busy flag is not cleared on this path; SetSurveyEnabledAsync is protected, so
            // clearing it is left to subclasses.
            ServiceInfo showFormResult = await this.ShowFormAsync(obvetraFormId);

            await this.VerifyIfErrorAndShowAlertAsync(showFormResult);

            return showFormResult;
        }

        // This method will verify if an error exists and will display an alert to the customer
        public async Task VerifyIfErrorAndShowAlertAsync(ServiceInfo error)
        {
            // A null result counts as success. Offline results (10011) are skipped because the
            // offline path already showed its own message.
            if (error != null && error.ServiceCode != 10011)
            {
                await this.userFeedbackService.Value.ShowTechnicalIssuesDialogAsync(null);
            }
        }

        /// <summary>
        /// Returns the function of the page as per the given key and value
        /// for page Payments.
        /// </summary>
        /// <returns>returned function</returns>
        public string GetFunctionKey()
        {
            return StringTable3.GetString(60250);
        }

        /// <summary>
        /// Returns the function of the page as per the given key and value
        /// for page Payments.
        /// </summary>
        /// <returns>returned function</returns>
        public string GetFunctionValueForPaymentsPage()
        {
            return StringTable3.GetString(60203);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page Payments.
        /// </summary>
        /// <returns>returned page key</returns>
        public string GetPageKey()
        {
            return StringTable3.GetString(60216);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page Direct Debit.
        /// </summary>
        /// <returns>returned page value</returns>
        public string GetValueForPageDirectDebit()
        {
            return StringTable3.GetString(60211);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page One-off.
        /// </summary>
        /// <returns>returned page</returns>
        public string GetValueForPageOneoff()
        {
            return StringTable3.GetString(60174);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page Main.
        /// </summary>
        /// <returns>returned page</returns>
        public string GetValueForPageMain()
        {
            return StringTable3.GetString(60166);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page Direct Debit Confirmation.
        /// </summary>
        /// <returns>returned page</returns>
        public string GetValueForPageDirectDebitConfirmation()
        {
            return StringTable3.GetString(60185);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page One off Confirmation.
        /// </summary>
        /// <returns>returned page</returns>
        public string GetValueForPageOneoffConfirmation()
        {
            return StringTable3.GetString(60099);
        }

        /// <summary>
        /// Returns the page as per the given key and value
        /// for page Survey Rating.
        /// </summary>
        /// <returns>returned page</returns>
        public string GetValueForPageRating()
        {
            return StringTable3.GetString(60118);
        }

        /// <summary>
        /// Log obvetra iKnow events.
        /// </summary>
        /// <param name="impression">IsImpression.</param>
        /// <param name="formId">FormId.</param>
        public void LogSurveyEvent(bool impression, string formId)
        {
            // Events are logged only when both ids are known. Before the always-on id is loaded,
            // no survey events are logged at all.
            if (string.IsNullOrEmpty(this.AlwaysOnSurveyId) || string.IsNullOrEmpty(formId))
            {
                return;
            }

            // Four event names: impression or not, for the always-on survey versus any other form.
            var eventName = this.AlwaysOnSurveyId == formId
                ? impression ? StringTable.Text402 : StringTable.Text401
                : impression ? StringTable.Text400 : StringTable.Text399;

            var eventNameValues = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text403, formId)
            };

            this.analyticsService.Value.LogEvent(eventName, eventNameValues);
        }

        /// <summary>
        /// Shows or dismisses the wait indicator.
        /// </summary>
        protected async Task SetSurveyEnabledAsync(bool show)
        {
            // The flag is set before the wait indicator call, so the guard in ShowFormAsync holds
            // even while the indicator is still appearing.
            this.isSurveyEnabled = show;

            if (show)
            {
                await this.userFeedbackService.Value.ShowWaitAsync();
            }
            else
            {
                await this.userFeedbackService.Value.DismissWaitAsync();
            }
        }

        /// <summary>
        /// Gets the obvetra key from the cache or from the api hub.
        /// </summary>
        /// <param name="cancelTokenSource">A cancel token source.</param>
        /// <returns>returned obvetra key.</returns>
        private async Task<string> GetStoredValueAsync(CancellationTokenSource cancelTokenSource)
        {
            // Cached by key; FetchTokenAsync runs only when the cache has no value. Both catch
            // blocks return null, so callers see every failure the same way.
            try
            {
                return await this.cacheService.Value.GetAsync(StringTable3.GetString(59937), this.FetchTokenAsync,
                                                              cancelTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the token async from api hub.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>returned obvetra token.</returns>
        private async Task<string> FetchTokenAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The survey type from the subclass selects which credentials the back end
                // returns.
                return await this.feedbackApi.Value.GetTokenAsync(new SurveyRequest
                {
                    SurveyType = this.SurveyType
                }, cancellationToken);
            }
            catch (Exception)
            {
                // A failed fetch returns null instead of throwing.
                return null;
            }
        }

        /// <summary>
        /// Gets the always on form id async.
        /// </summary>
        private async Task LoadAlwaysOnSurveyIdAsync()
        {
            // Loaded only while empty, so a configured id is kept for the life of this instance
            // and is not reloaded.
            if (string.IsNullOrEmpty(this.AlwaysOnSurveyId))
            {
                this.AlwaysOnSurveyId = await this.configurationService.Value.GetStringAsync(this.AlwaysOnFormKey);
            }
        }
    }
}
