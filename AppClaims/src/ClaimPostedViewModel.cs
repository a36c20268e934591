/*
 * Shows a claim in the posted state and lets the member download a claim form. ReceiptsReceived
 * mirrors whether ClaimResponseModel has status ReceiptsReceived; the constructor sets it once and
 * the view model's own PropertyChanged handler sets it again each time ClaimResponseModel changes,
 * with the assignment run through the main thread dispatcher. The download command reads a file
 * name and URL from remote configuration and hands them to the cover details service to fetch and
 * show the PDF. After that it logs an analytics event tagged with the claim's modality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ClaimPostedViewModel : ClaimViewModelBase<ClaimPostedViewModel>
    {
        /// <summary>
        /// The view name.
        /// </summary>
        public const string PostedClaimStatus = "standard.claim.post";
        /// <summary>
        /// The same lazy services are also passed to the base class; these copies serve the
        /// download and analytics steps below, and each service is created on the first read of its
        /// Value.
        /// </summary>
        private readonly Lazy<CoverDetailsService> coverDetailsService;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IClaimsLookupService> claimsLookupService;
        private RelayCommand downloadClaimFormCommand;
        private bool receiptsReceived;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimPostedViewModel" /> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="attachmentSourceProvider">The attachment source provider.</param>
        /// <param name="imageService">The image service.</param>
        /// <param name="fileService">The file service.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="coverDetailsService">The service that downloads and shows the claim form.</param>
        /// <param name="remoteConfiguration">The remote configuration.</param>
        /// <param name="connectivityService">The connectivity service.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="claimsLookupService">The claims lookup service.</param>
        public ClaimPostedViewModel(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAttachmentSourceProvider> attachmentSourceProvider,
            Lazy<IImageService> imageService,
            Lazy<FileService> fileService,
            Lazy<MembershipService> membershipService,
            Lazy<CoverDetailsService> coverDetailsService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IConnectivityService> connectivityService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IClaimsLookupService> claimsLookupService)
            : base(dialogService, attachmentSourceProvider, imageService, fileService, membershipService, remoteConfiguration, connectivityService, analyticsTracker, mainThreadDispatcher, claimsLookupService)
        {
            this.coverDetailsService = coverDetailsService;
            this.remoteConfiguration = remoteConfiguration;
            this.analyticsTracker = analyticsTracker;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.claimsLookupService = claimsLookupService;

            // The handler is attached before the first update so that any later ClaimResponseModel
            // change also refreshes ReceiptsReceived; the direct call covers the model present at
            // construction, and a null model gives false.
            this.PropertyChanged += this.OnPropertyChanged;
            this.UpdateProperties();
        }

        /// <summary>
        /// The command is built on first read and the same instance is returned afterwards.
        /// </summary>
        public RelayCommand DownloadClaimFormCommand => this.downloadClaimFormCommand ?? (this.downloadClaimFormCommand = new RelayCommand(this.ExecuteDownloadClaimForm));

        public bool ReceiptsReceived
        {
            get
            {
                return this.receiptsReceived;
            }

            set
            {
                this.SetProperty(ref this.receiptsReceived, value, nameof(ReceiptsReceived));
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ClaimResponseModel changes trigger a refresh, so the change notification raised
            // by setting ReceiptsReceived passes through this handler without starting another
            // update.
            if (e.PropertyName == nameof(this.ClaimResponseModel))
            {
                this.UpdateProperties();
            }
        }

        private void UpdateProperties()
        {
            // Implicitly call the setter to update property change.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                ()
                 => this.ReceiptsReceived = this.ClaimResponseModel != null && this.ClaimResponseModel.Status == Status.ReceiptsReceived);
        }

        /// <summary>
        /// As an async void command handler, it catches and writes out every exception so that none
        /// escapes the command.
        /// </summary>
        private async void ExecuteDownloadClaimForm()
        {
            try
            {
                await this.DownloadClaimFormCommandImplementation();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        private async Task DownloadClaimFormCommandImplementation()
        {
            // The file name is read even when the URL turns out to be missing, and a missing name
            // is passed on unchanged.
            var fileName = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.OshcClaimFormFileName);

            var url = await this.remoteConfiguration.Value.GetUriAsync(ConfigurationKeys.OshcClaimFormUrl);

            // Without a URL nothing is downloaded and no analytics event is logged.
            if (url == null)
            {
                return;
            }

            await this.coverDetailsService.Value.DownloadAndViewPdfAsync(url, AppResources.ClaimFormDownloadFail, fileName);

            // Analytics runs only after the download call completes, so an exception from the
            // download skips the event and ends up in the catch above.
            var personalisationProperties = this.analyticsTracker.Value.MembershipCategoryData();

            var modalityName = await this.claimsLookupService.Value.GetModalityTitleByIdAsync(this.ClaimResponseModel.ModalityId);

            // The modality title is used when the lookup returns text; otherwise the numeric id is
            // logged instead, so a ModalityId of 12 with an empty title is recorded as "12".
            personalisationProperties.Add(new KeyValuePair<string, string>(AnalyticsEvents.Last_Modality_Id, string.IsNullOrEmpty(modalityName) ? this.ClaimResponseModel.ModalityId.ToString() : modalityName));
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimFormEvent, personalisationProperties);
        }
    }
}
