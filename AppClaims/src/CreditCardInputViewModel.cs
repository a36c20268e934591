namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

    /// <summary>
    /// Defines the <see cref="CreditCardInputViewModel" />.
    /// </summary>
    public sealed class CreditCardInputViewModel : ViewModelBase
    {
        /// <summary>
        /// Defines the CreditCardInputKey.
        /// </summary>
        public const string CreditCardInputKey = "payments.creditcard.input";

        /// <summary>
        /// Defines the analyticsService.
        /// </summary>
        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// Defines the configurationResolver.
        /// </summary>
        private readonly Lazy<IConfigurationService> configurationResolver;

        /// <summary>
        /// Defines the dialogService.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> dialogService;

        /// <summary>
        /// Defines the exceptionService.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionService;

        /// <summary>
        /// Defines the mainThreadDispatcher.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Defines the myBravavelTokenService.
        /// </summary>
        private readonly Lazy<IMembershipSession> myBravavelTokenService;

        /// <summary>
        /// Defines the paymentsCreditCardElementValidationService.
        /// </summary>
        private readonly Lazy<ICreditCardValidator> paymentsCreditCardElementValidationService;

        /// <summary>
        /// Defines the tokenSiblingService.
        /// </summary>
        private readonly Lazy<ISiblingTokenIssuer> tokenSiblingService;

        /// <summary>
        /// Defines the pageUrl.
        /// </summary>
        private Uri? pageUrl;

        /// <summary>
        /// Defines the isNavigating.
        /// </summary>
        private bool isNavigating;

        /// <summary>
        /// Defines the isFromOneOffScreen.
        /// </summary>
        private bool isFromOneOffScreen;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreditCardInputViewModel"/> class.
        /// </summary>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.<see cref="IMainThreadDispatcher"/>.</param>
        /// <param name="exceptionService">The exception logger.<see cref="IExceptionLogger"/>.</param>
        /// <param name="dialogService">The user feedback service.<see cref="IUserFeedbackService"/>.</param>
        /// <param name="configurationResolver">The configuration service.<see cref="IConfigurationService"/>.</param>
        /// <param name="paymentsCreditCardElementValidationService">The credit card validator<see cref="ICreditCardValidator"/>.</param>
        /// <param name="tokenSiblingService">The sibling token issuer.<see cref="ISiblingTokenIssuer"/>.</param>
        /// <param name="myBravavelTokenSvc">The membership session<see cref="IMembershipSession"/>.</param>
        /// <param name="analyticsService">AnalyticsService<see cref="IAnalyticsService"/>.</param>
        public CreditCardInputViewModel(
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IExceptionLogger> exceptionService,
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IConfigurationService> configurationResolver,
            Lazy<ICreditCardValidator> paymentsCreditCardElementValidationService,
            Lazy<ISiblingTokenIssuer> tokenSiblingService,
            Lazy<IMembershipSession> myBravavelTokenSvc,
            Lazy<IAnalyticsService> analyticsService)
        {
            this.myBravavelTokenService = myBravavelTokenSvc;
            this.exceptionService = exceptionService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.dialogService = dialogService;
            this.configurationResolver = configurationResolver;
            this.tokenSiblingService = tokenSiblingService;
            this.paymentsCreditCardElementValidationService = paymentsCreditCardElementValidationService;
            this.analyticsService = analyticsService;

            // The page address is built on a background task, so PageUrl is still null when
            // construction returns; bindings must handle a null URL until LoadPageAsync sets it.
            Task.Run(this.LoadPageAsync).ContinueWith(
                t => this.HandleError(t.Exception?.GetBaseException(), null, null),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Gets the PageUrl.
        /// </summary>
        public Uri? PageUrl
        {
            get => this.pageUrl;
            private set => this.SetProperty(ref this.pageUrl, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsFromOneOffScreen.
        /// </summary>
        public bool IsFromOneOffScreen
        {
            get => this.isFromOneOffScreen;
            set => this.SetProperty(ref this.isFromOneOffScreen, value);
        }

        /// <summary>
        /// Validation when credit card element is successfully tokenised.
        /// </summary>
        /// <param name="creditCardJsonData">JSON object containing relevant fields.</param>
        /// <returns>If validation succeeds or fails.</returns>
        public bool ProcessCreditCardInput(string creditCardJsonData)
        {
            // The model stays null when deserialization throws, which routes malformed JSON into
            // the same generic-error path as a missing object.
            CardDetails? paymentsCreditCardElementValidationModel = null;

            try
            {
                paymentsCreditCardElementValidationModel = Newtonsoft.Json.JsonConvert
                .DeserializeObject<CardDetails>(creditCardJsonData !);
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                /* Failed to deserialize. Will handle this in the null check below.
                 * No need to log exception here. It's going to be handled using the Dialog Service. */
            }

            // Perform validation.
            var validationErrorMessage = string.Empty;
            // Every one of the five fields must be non-empty; a single missing value rejects the
            // whole result with the generic message and no stored card.
            if (paymentsCreditCardElementValidationModel == null)
            {
                validationErrorMessage = AppResources.GenericErrorMessage;
            }
            else if (string.IsNullOrEmpty(paymentsCreditCardElementValidationModel.Token) ||
                     string.IsNullOrEmpty(paymentsCreditCardElementValidationModel.CardholderName) ||
                     string.IsNullOrEmpty(paymentsCreditCardElementValidationModel.CardExpiry) ||
                     string.IsNullOrEmpty(paymentsCreditCardElementValidationModel.CreditCardLastFourDigits) ||
                     string.IsNullOrEmpty(paymentsCreditCardElementValidationModel.CardType))
            {
                // One or more fields are null.
                validationErrorMessage = AppResources.GenericErrorMessage;
            }

            // If there is an error, handle it and return false.
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                // Validation failures pass the validation message, so the logged exception
                // text and the tracked error event carry no card result payload.
                this.HandleError(null, validationErrorMessage, null);
                return false;
            }

            // Analytics
            if (this.IsFromOneOffScreen)
            {
                // The analytics event differs by entry point, so IsFromOneOffScreen must be set
                // before the web page reports its result.
                this.analyticsService.Value.LogEvent(
                    StringTable.Text299);
            }
            else
            {
                this.analyticsService.Value.LogEvent(
                    StringTable.Text351);
            }

            // The validator is updated only after all checks pass, so it never receives a partial
            // card result.
            this.paymentsCreditCardElementValidationService.Value.UpdateValidation(paymentsCreditCardElementValidationModel);
            this.dialogService.Value.ShowToast(
                AppResources.CreditCardVerifiedToastMessage, ToastDuration.Short);
            return true;
        }

        /// <summary>
        /// LogError when failing to get Credit card token.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="message">Message.</param>
        /// <param name="guardrailsErrorHandled">Guardrails handled.</param>
        public void HandleError(Exception? ex, string? message, Action? guardrailsErrorHandled)
        {
            var cancelPageMessage = this.FormatExceptionResponseObject(message);
            // A caller-supplied exception is logged unchanged; otherwise the formatted response
            // text is preferred, and the raw message is used when formatting yields nothing.
            var exception = ex == null
                ? new Exception(string.IsNullOrEmpty(cancelPageMessage) ? message : cancelPageMessage)
                : ex;

            this.exceptionService.Value.LogHandledException(exception);
            this.LogMedallionErrorEvent(exception.Message);
            // Only one technical-issues dialog is shown at a time; repeated errors while it is
            // open are still logged and tracked but do not stack dialogs.
            if (this.isNavigating)
            {
                return;
            }

            this.isNavigating = true;

            // The dialog is shown on a background task so HandleError returns at once; callers
            // must not expect the dialog to have been dismissed when it returns.
            Task.Run(
                async () =>
                {
                    await this.dialogService.Value.ShowTechnicalIssuesDialogAsync(
                         () =>
                         {
                             guardrailsErrorHandled?.Invoke();
                             // The flag is cleared only inside the dialog callback, so if that
                             // callback never runs, later errors are logged but never show a
                             // dialog again.
                             this.isNavigating = false;
                         });
                });
        }

        /// <summary>
        /// Load the PageUrl with the correct token.
        /// </summary>
        private async Task LoadPageAsync()
        {
            var token = await this.tokenSiblingService.Value
                .IssueSiblingTokenAsync(SiblingTokenKind.Primary, CancellationToken.None).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(token))
            {
                var baseUrl = await this.configurationResolver.Value.GetUriAsync(ConfigurationKeys.MyBravavelWebBase);
                // The configured format string receives the base address as argument 0 and the
                // token as argument 1; a format without those placeholders drops them from the
                // URL.
                this.PageUrl = new Uri(string.Format(AppResources.PaymentsCreditCardInputUrl, baseUrl, token));
            }
            else
            {
                // With no token there is no page to load; PageUrl stays null and the dialog is
                // shown with no callback, so isNavigating is not involved here.
                await this.exceptionService.Value.LogHandledExceptionAsync(new Exception($"{nameof(this.LoadPageAsync)}. Failed to validate user"));
                await this.dialogService.Value.ShowTechnicalIssuesDialogAsync(null);
            }
        }

        /// <summary>
        /// FormatExceptionResponseObject which deserializes the received message.
        /// </summary>
        /// <param name="message">message.</param>
        /// <returns>Response formatted.</returns>
        private string FormatExceptionResponseObject(string? message)
        {
            try
            {
                ErrorResponse? webErrorModelResponse = Newtonsoft.Json
                    .JsonConvert.DeserializeObject<ErrorResponse>(message !);

                // Check if widelyErrorModel is null.
                if (webErrorModelResponse == null || webErrorModelResponse.ErrorDataModel == null)
                {
                    // A null here makes HandleError fall back to the raw message as the exception
                    // text, so bodies that are not an ErrorResponse are still logged verbatim.
                    return null !;
                }

                // Each present part is appended as " label value,", for example code E1 and type T
                // give the prefix, then " ErrorCode E1, ErrorType T,"; the message part is
                // appended last, without a trailing comma.
                var errorResponseMessage = "CrossPlatformEvent.BonusBankingAccountPageURL:";

                // Add errorCode to message.
                if (!string.IsNullOrEmpty(webErrorModelResponse.ErrorDataModel.ErrorCode))
                {
                    errorResponseMessage = errorResponseMessage + " " + AppResources.ErrorCode + " " + webErrorModelResponse.ErrorDataModel.ErrorCode + ",";
                }

                // Add field to message.
                if (!string.IsNullOrEmpty(webErrorModelResponse.ErrorDataModel.ErrorModel?.Field))
                {
                    errorResponseMessage = errorResponseMessage + " " + AppResources.ValidationField + " " + webErrorModelResponse.ErrorDataModel.ErrorModel.Field + ",";
                }

                // Add errorType to message.
                if (!string.IsNullOrEmpty(webErrorModelResponse.ErrorDataModel.ErrorModel?.ErrorType))
                {
                    errorResponseMessage = errorResponseMessage + " " + AppResources.ErrorType + " " + webErrorModelResponse.ErrorDataModel.ErrorModel.ErrorType + ",";
                }

                // Add errorMessage to message.
                if (!string.IsNullOrEmpty(webErrorModelResponse.ErrorDataModel.ErrorModel?.ErrorMessage))
                {
                    errorResponseMessage = errorResponseMessage + " " + AppResources.Message + " " + webErrorModelResponse.ErrorDataModel.ErrorModel.ErrorMessage;
                }

                return errorResponseMessage;
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                // Any deserialization failure, including a null or non-JSON message, lands here
                // and is treated like an unrecognised body rather than thrown to the caller.
                return null !;
            }
        }

        /// <summary>
        /// LogMedallionErrorEvent.
        /// </summary>
        /// <param name="errorMessage">errorMessage.</param>
        private void LogMedallionErrorEvent(string? errorMessage)
        {
            // An empty message skips the tracked event entirely, although the exception has
            // already been logged by the caller.
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            // The error event name follows the same entry-point split as the success events, with
            // the message sent as a single key-value parameter.
            this.analyticsService.Value.LogEvent(
            this.isFromOneOffScreen ? StringTable.Text300 : StringTable.Text352,
            new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text014, errorMessage),
            });
        }
    }
}
