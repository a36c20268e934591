namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Analytics;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.Content;
using Bravavel.Mobile.MyBravavel.Core.Services.Screen;
using Bravavel.Mobile.MyBravavel.Droid.ActivityService;

/// <summary>
/// Claim paid page view model.
/// </summary>
public sealed class ClaimPaidViewModel : ClaimDetailBase<ClaimPaidViewModel>
{
    /// <summary>
    /// Valid string to track benefit paid.
    /// </summary>
    public const string ClaimPaidStatusKey = "standard.claim.paid";

    /// <summary>
    /// Culture info for indian English culture.
    /// </summary>
    private static readonly System.Globalization.CultureInfo IndianEnglishRupeeCulture = new (Constants.IndianFormattedCultureString);

    private decimal? _outOfPocketValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimPaidViewModel"/> class.
    /// </summary>
    /// <param name="userFeedbackService">User feedback service.</param>
    /// <param name="fileSourceProvider">File source provider.</param>
    /// <param name="imageProcessor">Image processor.</param>
    /// <param name="fileSystem">File system access.</param>
    /// <param name="membershipSession">Current membership session.</param>
    /// <param name="configurationService">Provides access to configuration values.</param>
    /// <param name="claimStatusService">Claim status service.</param>
    /// <param name="analyticsService">Logs analytics events.</param>
    /// <param name="mainThreadDispatcher">Runs work on the main thread.</param>
    /// <param name="modalityService">Looks up modality details.</param>
    public ClaimPaidViewModel(
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IFileSourceProvider> fileSourceProvider,
        Lazy<IImageProcessor> imageProcessor,
        Lazy<IFileSystem> fileSystem,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IConfigurationService> configurationService,
        Lazy<ClaimStatusService> claimStatusService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IModalityService> modalityService)
        : base(userFeedbackService, fileSourceProvider, imageProcessor, fileSystem, membershipSession, configurationService, claimStatusService, analyticsService, mainThreadDispatcher, modalityService)
    {
    }

    /// <summary>
    /// Gets the out of pocket amount.
    /// </summary>
    public decimal? OutOfPocketValue
    {
        get => this._outOfPocketValue;
        // SetProperty raises PropertyChanged only when the value actually differs, so
        // recalculating the same amount causes no extra UI update.
        private set => this.SetProperty(ref this._outOfPocketValue, value, nameof(this.OutOfPocketValue));
    }

    /// <summary>
    /// Gets Claim Paid description label.
    /// </summary>
    public string ClaimPaidDescriptionText => this.GetClaimPaidDescriptionText();

    /// <summary>
    /// Gets Claim Success Title.
    /// </summary>
    public string ToolbarTitle => AppResources.ClaimSuccessTitle + ": " + this.BenefitPaid?.ToString("C0", IndianEnglishRupeeCulture);

    /// <summary>
    /// Gets Benefit used as a  percentage.
    /// </summary>
    public float CoverageUsed
    {
        get
        {
            // A missing fee or benefit is treated as 0, which steers the checks below instead of
            // throwing.
            decimal totalBenefit = this.FeeCharged.GetValueOrDefault();
            decimal benefitPaid = this.BenefitPaid.GetValueOrDefault();

            // Both values must be positive so the division has a non-zero divisor and the result
            // is a real share. For example, a fee of 200 and a benefit of 150 give 150 / 200 * 100
            // = 75.
            if (totalBenefit > 0 && benefitPaid > 0)
            {
                // The values are converted to float before dividing, so the result is a float
                // percentage, not a decimal.
                return (float)benefitPaid / (float)totalBenefit * 100;
            }

            // A benefit that is zero, negative or missing reports no cover used.
            if (benefitPaid <= 0)
            {
                return 0;
            }

            return 100;
        }
    }

    /// <inheritdoc/>
    protected override void AdditionalCalculations()
    {
        // Both values must be known. Otherwise OutOfPocketValue keeps whatever it held before; it
        // is not reset to null.
        if (this.FeeCharged != null && this.BenefitPaid is not null)
        {
            // For example, a fee of 200 with a benefit of 150 gives 50. The result is negative
            // when the benefit exceeds the fee.
            this.OutOfPocketValue = this.FeeCharged.Value - this.BenefitPaid.Value;
        }
    }

    private string GetClaimPaidDescriptionText()
    {
        // Hospital claims always get ClaimPaidDescriptionLabel. All other claim types choose the
        // web label when HasOnlyUnknownPaymentItems is true, and the other-channel label when it
        // is false.
        return this.ClaimType != ClaimType.Hospital ? this.HasOnlyUnknownPaymentItems ? AppResources.ExtrasClaimPaidWebDescriptionLabel : AppResources.ExtrasClaimPaidOtherChannelDescriptionLabel : AppResources.ClaimPaidDescriptionLabel;
    }
}

/// <summary>
/// Claim pending page view model.
/// </summary>
public sealed class ClaimPendingViewModel : ClaimDetailBase<ClaimPendingViewModel>
{
    /// <summary>
    /// Valid string to track Claim Pending Status.
    /// </summary>
    public const string PendingClaimStatusKey = "standard.claim.pending";

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimPendingViewModel"/> class.
    /// </summary>
    /// <param name="userFeedbackService">User feedback service.</param>
    /// <param name="fileSourceProvider">File source provider.</param>
    /// <param name="imageProcessor">Image processor.</param>
    /// <param name="fileSystem">File system access.</param>
    /// <param name="membershipSession">Current membership session.</param>
    /// <param name="configurationService">Provides access to configuration values.</param>
    /// <param name="claimStatusService">Claim status service.</param>
    /// <param name="analyticsService">Logs analytics events.</param>
    /// <param name="mainThreadDispatcher">Runs work on the main thread.</param>
    /// <param name="modalityService">Looks up modality details.</param>
    public ClaimPendingViewModel(
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IFileSourceProvider> fileSourceProvider,
        Lazy<IImageProcessor> imageProcessor,
        Lazy<IFileSystem> fileSystem,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IConfigurationService> configurationService,
        Lazy<ClaimStatusService> claimStatusService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IModalityService> modalityService)
        : base(userFeedbackService, fileSourceProvider, imageProcessor, fileSystem, membershipSession, configurationService, claimStatusService, analyticsService, mainThreadDispatcher, modalityService)
    {
    }
}

/// <summary>
/// Claim form page view model.
/// </summary>
public sealed class ClaimFormViewModel : ClaimDetailBase<ClaimFormViewModel>
{
    /// <summary>
    /// Valid string to track Claim Post status.
    /// </summary>
    public const string PostClaimStatusKey = "standard.claim.post";

    /// <summary>
    /// Claim form download view.
    /// </summary>
    private readonly Lazy<IPdfViewer> fileIntentService;

    /// <summary>
    /// Configuration service.
    /// </summary>
    private readonly Lazy<IConfigurationService> remoteConfigurationService;

    /// <summary>
    /// Analytics service.
    /// </summary>
    private readonly Lazy<IAnalyticsService> analyticsService;

    /// <summary>
    /// Main thread dispatcher.
    /// </summary>
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

    /// <summary>
    /// Modality name.
    /// </summary>
    private readonly Lazy<IModalityService> modalityNameService;

    /// <summary>
    /// Relay Command DownloadClaimFormCommand.
    /// </summary>
    private RelayCommand downloadClaimFormCommand;

    /// <summary>
    /// Claim Receipt Received.
    /// </summary>
    private bool receiptsReceived;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimFormViewModel"/> class.
    /// </summary>
    /// <param name="userFeedbackService">User feedback service.</param>
    /// <param name="fileSourceProvider">File source provider.</param>
    /// <param name="imageProcessor">Image processor.</param>
    /// <param name="fileSystem">File system access.</param>
    /// <param name="membershipSession">Current membership session.</param>
    /// <param name="pdfViewer">Downloads and shows PDF files.</param>
    /// <param name="configurationService">Provides access to configuration values.</param>
    /// <param name="claimStatusService">Claim status service.</param>
    /// <param name="analyticsService">Logs analytics events.</param>
    /// <param name="mainThreadDispatcher">Runs work on the main thread.</param>
    /// <param name="modalityService">Looks up modality details.</param>
    public ClaimFormViewModel(
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IFileSourceProvider> fileSourceProvider,
        Lazy<IImageProcessor> imageProcessor,
        Lazy<IFileSystem> fileSystem,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IPdfViewer> pdfViewer,
        Lazy<IConfigurationService> configurationService,
        Lazy<ClaimStatusService> claimStatusService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IModalityService> modalityService)
        : base(
            userFeedbackService,
            fileSourceProvider,
            imageProcessor,
            fileSystem,
            membershipSession,
            configurationService,
            claimStatusService,
            analyticsService,
            mainThreadDispatcher,
            modalityService)
    {
        this.fileIntentService = pdfViewer;
        this.remoteConfigurationService = configurationService;
        this.analyticsService = analyticsService;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.modalityNameService = modalityService;
        // Subscribing before the first check means the initial call covers the state already
        // present, and every later Status change re-evaluates ReceiptsReceived through the
        // handler.
        this.PropertyChanged += this.ClaimPostModelPropertyChanged;
        this.CheckReceiptPageStatus();
    }

    /// <summary>
    /// Gets Relay Command DownloadClaimFormCommand.
    /// </summary>
    public RelayCommand DownloadClaimFormCommand => this.downloadClaimFormCommand ??= new RelayCommand(async () => await this.PerformDownloadClaimFormAsync());

    /// <summary>
    /// Gets or sets a value indicating whether the claim receipts were received.
    /// </summary>
    public bool ReceiptsReceived
    {
        get => this.receiptsReceived;
        set => this.SetProperty(ref this.receiptsReceived, value, nameof(this.ReceiptsReceived));
    }

    private void ClaimPostModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a Status change can alter the receipt flag here; every other property change is
        // ignored, which also keeps the ReceiptsReceived notification from triggering another
        // check.
        if (e.PropertyName == nameof(this.Status))
        {
            this.CheckReceiptPageStatus();
        }
    }

    private void CheckReceiptPageStatus()
    {
        // Runs on the main thread because setting ReceiptsReceived raises PropertyChanged for
        // bound views. The returned task is not awaited, so the flag can change after this method
        // (and the constructor) has returned. ReceiptsReceived is true only when a response model
        // exists and its Status is ReceiptsReceived; a null model gives false.
        this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync<bool>(() => this.ReceiptsReceived = this.ClaimResponseModel is not null && this.ClaimResponseModel.Status == Status.ReceiptsReceived);
    }

    private async Task PerformDownloadClaimFormAsync()
    {
        // ConfigureAwait(false) lets the rest of this method continue off the main thread. The PDF
        // viewer and analytics calls below must therefore cope with being called from a background
        // thread.
        var claimFormFileName = await this.remoteConfigurationService.Value.GetStringAsync(ConfigurationKeys.OshcClaimFormFileName).ConfigureAwait(false);
        var file = await this.remoteConfigurationService.Value.GetUriAsync(ConfigurationKeys.OshcClaimFormUrl).ConfigureAwait(false);
        // With no form URL configured, the method returns quietly: nothing is downloaded and no
        // analytics event is logged.
        if (file is null)
        {
            return;
        }

        // The failure text is handed to the viewer, so download errors are reported there. This
        // method logs the event after this call regardless of the outcome.
        await this.fileIntentService.Value.DownloadAndViewPdfAsync(file, AppResources.ClaimFormDownloadFail, claimFormFileName).ConfigureAwait(false);

        var analyticsDic = this.analyticsService.Value.MembershipCategoryData();
        // This relies on ClaimResponseModel having been loaded before the command runs; the
        // null-forgiving operator turns a missing model into an exception raised after the PDF
        // step.
        var modalityName = await this.modalityNameService.Value.GetModalityTitleByIdAsync(this.ClaimResponseModel!.ModalityId).ConfigureAwait(false);
        // When the modality title is null or empty, the numeric ModalityId is recorded instead, so
        // the event always carries a value for this key.
        analyticsDic.Add(new KeyValuePair<string, string>(StringTable.Text021, string.IsNullOrEmpty(modalityName) ? this.ClaimResponseModel.ModalityId.ToString() : modalityName));
        this.analyticsService.Value.LogEvent(StringTable.Text087, analyticsDic, false, false, null);
    }
}

/// <summary>
/// Claim rejected page view model.
/// </summary>
public sealed class ClaimRejectedViewModel : ClaimDetailBase<ClaimRejectedViewModel>
{
    /// <summary>
    /// Valid string to track Claim Rejected Status.
    /// </summary>
    public const string RejectedClaimStatusKey = "standard.claim.rejected";

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimRejectedViewModel"/> class.
    /// </summary>
    /// <param name="userFeedbackService">User feedback service.</param>
    /// <param name="fileSourceProvider">File source provider.</param>
    /// <param name="imageProcessor">Image processor.</param>
    /// <param name="fileSystem">File system access.</param>
    /// <param name="membershipSession">Current membership session.</param>
    /// <param name="configurationService">Provides access to configuration values.</param>
    /// <param name="claimStatusService">Claim status service.</param>
    /// <param name="analyticsService">Logs analytics events.</param>
    /// <param name="mainThreadDispatcher">Runs work on the main thread.</param>
    /// <param name="modalityService">Looks up modality details.</param>
    public ClaimRejectedViewModel(
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IFileSourceProvider> fileSourceProvider,
        Lazy<IImageProcessor> imageProcessor,
        Lazy<IFileSystem> fileSystem,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IConfigurationService> configurationService,
        Lazy<ClaimStatusService> claimStatusService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IModalityService> modalityService)
        : base(userFeedbackService, fileSourceProvider, imageProcessor, fileSystem, membershipSession, configurationService, claimStatusService, analyticsService, mainThreadDispatcher, modalityService)
    {
    }
}
