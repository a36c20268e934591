using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Provides data for the accident details page of the claim submission.
    /// </summary>
    public sealed class AccidentQuestionViewModel : WizardStepBase<AccidentQuestionViewModel>, IAccidentStep, IClaimFlowStep
    {
        public const string IsAccidentEvent = nameof(IsAccident);

        public const string TypeOfAccidentEvent = nameof(AccidentType);

        public const string ClaimManagerDetailsEvent = nameof(ClaimManagerDetails);

        private readonly System.Lazy<IHtmlProvider> htmlProvider;

        private readonly System.Lazy<IConfigurationService> configurationService;

        private readonly System.Threading.SemaphoreSlim validationLock = new System.Threading.SemaphoreSlim(1);

        private bool? isAccident;

        private AccidentType? accidentType;

        private string claimManagerDetails;

        private ObservableCollection<HelpQuestion> questionsAndAnswers;

        private RelayCommand captureHintTappedCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccidentQuestionViewModel"/> class.
        /// </summary>
        /// <param name="analyticsService">The analytics service to use.</param>
        /// <param name="configurationService">The configuration service to use.</param>
        /// <param name="htmlProvider">HTML rendering service to use.</param>
        /// <param name="claimFlowService">The claim flow service to use.</param>
        public AccidentQuestionViewModel(
            System.Lazy<IAnalyticsService> analyticsService,
            System.Lazy<IConfigurationService> configurationService,
            System.Lazy<IHtmlProvider> htmlProvider,
            System.Lazy<IClaimFlowService> claimFlowService)
            : base(analyticsService, claimFlowService)
        {
            this.htmlProvider = htmlProvider;
            this.configurationService = configurationService;
            // Holds the single semaphore slot so ValidateAsync waits until SetupValidationAsync
            // has registered every rule and releases it; removing this would let validation run
            // with only some rules, or none, in place.
            this.validationLock.Wait();

            // Can't await as RegEx needs to be loaded for validation but we don't want to block construction.
            Task.Run(this.SetupValidationAsync);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this claim is an accident.
        /// </summary>
        public bool? IsAccident
        {
            get
            {
                return this.isAccident;
            }

            set
            {
                // Pushes the value to the claim flow only when it actually changed, so re-applying
                // the same answer leaves the claim untouched.
                if (!this.SetProperty(ref this.isAccident, value, nameof(this.IsAccident)))
                {
                    return;
                }

                if (!(this.ClaimFlow is IAccidentStep accidentClaim))
                {
                    return;
                }

                accidentClaim.IsAccident = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of accident.
        /// </summary>
        public AccidentType? AccidentType
        {
            get
            {
                return this.accidentType;
            }

            set
            {
                // Unlike IsAccident, this copies to the claim flow even when the value is
                // unchanged, which keeps the claim in step after SyncFromClaimFlow.
                this.SetProperty(ref this.accidentType, value, nameof(this.AccidentType));
                if (this.ClaimFlow is IAccidentStep accidentClaim)
                {
                    accidentClaim.AccidentType = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the claim manager details.
        /// </summary>
        public string ClaimManagerDetails
        {
            get
            {
                return this.claimManagerDetails;
            }

            set
            {
                this.SetProperty(ref this.claimManagerDetails, value, nameof(this.ClaimManagerDetails));
                if (this.ClaimFlow is IAccidentStep accidentClaim)
                {
                    accidentClaim.ClaimManagerDetails = value;
                }
            }
        }

        /// <summary>
        /// Gets the qustion title for accidents.
        /// </summary>
        public string AccidentQuestionTitle => AppResources.AccidentQuestionTitle;

        /// <summary>
        /// Gets the option taken if this claim relates to an accident.
        /// </summary>
        public string YesOption => AppResources.Yes;

        /// <summary>
        /// Gets the option taken if this claim doesn't relate to an accident.
        /// </summary>
        public string NoOption => AppResources.No;

        /// <summary>
        /// Gets the title of the accident type options.
        /// </summary>
        public string AccidentTypeQuestionTitle => AppResources.AccidentTypeTitle;

        /// <summary>
        /// Gets the claim manager title and contact details.
        /// </summary>
        public string ClaimManagerTitle => AppResources.AccidentClaimManagerTitle;

        /// <summary>
        /// Gets the command to handle when the user has tapped on the accident help message.
        /// </summary>
        public RelayCommand CaptureHintTappedCommand => this.captureHintTappedCommand ?? (this.captureHintTappedCommand = new RelayCommand(this.OnCaptureHintTapped));

        /// <summary>
        /// Built again on every read, so a binding always receives a fresh array in the current
        /// resource language.
        /// </summary>
        public string[] AccidentOptions =>
            new[]
            {
                AppResources.AccidentTypeCommonLawOption,
                AppResources.AccidentTypePublicLiabilityOption,
                AppResources.AccidentTypeWorkCoverOption,
                AppResources.AccidentTypeCTPOption,
                AppResources.AccidentTypeProductLiabilityOption,
                AppResources.AccidentTypeMedicalNegligenceOption,
            };

        /// <summary>
        /// Gets the questions and answers.
        /// </summary>
        public ObservableCollection<HelpQuestion> QuestionsAndAnswers => this.questionsAndAnswers ?? (this.questionsAndAnswers = new ObservableCollection<HelpQuestion>
             {
                 new HelpQuestion
                 {
                     MessageType = Priority.Third,
                     Question = AppResources.AccidentHelpTitle,
                     Answer = this.htmlProvider.Value.GetStyledHtml(AppResources.AccidentHelpMessage, null),
                 },
             });

        /// <summary>
        /// Applies the claim details to the viewmodel fields to ensure that the screen shows the claim details.
        /// </summary>
        public void SyncFromClaimFlow()
        {
            if (!(this.ClaimFlow is IAccidentStep accidentClaim))
            {
                return;
            }

            // Copies claim values into the page through the property setters, so each one is
            // written back to the claim flow as it is applied.
            this.IsAccident = accidentClaim.IsAccident;
            this.AccidentType = accidentClaim.AccidentType;
            this.ClaimManagerDetails = accidentClaim.ClaimManagerDetails;
        }

        /// <summary>
        /// Validates the current page.
        /// </summary>
        /// <returns>True if the provided information is valid, otherwise False.</returns>
        public override async Task<bool> ValidateAsync()
        {
            // Waits for the initial setup release; after that the lock also keeps two validations
            // of this page from running at the same time.
            await this.validationLock.WaitAsync();
            try
            {
                return await base.ValidateAsync();
            }
            finally
            {
                this.validationLock.Release();
            }
        }

        /// <summary>
        /// Pre-loads the regex needed for validation and registers the validation rules.
        /// </summary>
        private async Task SetupValidationAsync()
        {
            try
            {
                // The rules are added before the pattern is awaited, so the selection and required
                // checks exist even if loading the pattern fails.
                this.AddValidationRule(x => x.IsAccident, x => x.IsAccident.HasValue, AppResources.ClaimsNoOptionSelectedError);

                this.AddValidationRule(x => x.AccidentType, this.IsAccidentTypeValid, AppResources.ClaimsNoOptionSelectedError);

                this.AddValidationRule(
                    x => x.ClaimManagerDetails,
                    this.IsClaimManagerDetailsProvided,
                    AppResources.GenericRequiredFieldErrorText);

                // The free-text pattern comes from configuration, which is why the rules are
                // registered asynchronously and not in the constructor.
                var regexPattern = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.FreeTextValidationRegex);
                var regex = new Regex(regexPattern);

                // Adds a second rule on ClaimManagerDetails after the required-field rule; when
                // the claim is an accident, a null value fails here as well as there.
                this.AddValidationRule(
                    x => x.ClaimManagerDetails,
                    x => !x.IsAccident.GetValueOrDefault() || (x.ClaimManagerDetails != null && regex.IsMatch(x.ClaimManagerDetails)),
                     AppResources.GenericFreeTextFieldErrorText);
            }
            finally
            {
                // Released in finally so a failed configuration lookup or an invalid pattern still
                // frees ValidateAsync callers instead of leaving them waiting forever; in that
                // case the free-text rule is simply never added.
                this.validationLock.Release();
            }
        }

        private void OnCaptureHintTapped()
        {
            this.LogValidationEvent(StringTable.Text115, null);
        }

        private bool IsAccidentTypeValid(AccidentQuestionViewModel viewModel)
        {
            // A missing answer to the accident question counts as not an accident, so the type is
            // required only when IsAccident is true; the current instance's value is checked, not
            // the argument's.
            return !viewModel.IsAccident.GetValueOrDefault() || this.AccidentType != null;
        }

        private bool IsClaimManagerDetailsProvided(AccidentQuestionViewModel viewModel)
        {
            // A whitespace-only entry counts as missing, and the details are required only for an
            // accident.
            return !viewModel.IsAccident.GetValueOrDefault() || !string.IsNullOrWhiteSpace(this.ClaimManagerDetails);
        }
    }
}
