namespace App.Claims
{
    using System;
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

    /// <summary>
    /// The other version's base of the claim detail view models (paid, pending, rejected, posted,
    /// attach receipts): the attachments of <see cref="AttachmentsViewModel{T}"/> and the claim
    /// services they share. Written from its callers; the running program's counterpart is
    /// <see cref="ClaimDetailBase{TBaseViewModel}"/>.
    /// </summary>
    /// <typeparam name="T">The deriving view model.</typeparam>
    public abstract class ClaimViewModelBase<T> : AttachmentsViewModel<T>
        where T : ClaimViewModelBase<T>
    {
        protected ClaimViewModelBase(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAttachmentSourceProvider> attachmentSourceProvider,
            Lazy<IImageService> imageService,
            Lazy<FileService> fileService,
            Lazy<MembershipService> membershipService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IConnectivityService> connectivityService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IClaimsLookupService> claimsLookupService)
            : base(dialogService, attachmentSourceProvider, imageService, fileService, remoteConfiguration, mainThreadDispatcher)
        {
            this.MembershipService = membershipService;
            this.ConnectivityService = connectivityService;
            this.AnalyticsTracker = analyticsTracker;
            this.MainThreadDispatcher = mainThreadDispatcher;
            this.ClaimsLookupService = claimsLookupService;
        }

        protected Lazy<MembershipService> MembershipService { get; }

        protected Lazy<IConnectivityService> ConnectivityService { get; }

        protected Lazy<IAnalyticsTracker> AnalyticsTracker { get; }

        protected Lazy<IMainThreadDispatcher> MainThreadDispatcher { get; }

        protected Lazy<IClaimsLookupService> ClaimsLookupService { get; }

        private ClaimHeader claimResponseModel;
        private bool receiptsUploaded;

        /// <summary>
        /// The claim shown; the amounts, numbers and status below are read from it (as
        /// <see cref="ClaimDetailBase{TBaseViewModel}"/> copies them from its header).
        /// </summary>
        public ClaimHeader ClaimResponseModel
        {
            get => this.claimResponseModel;
            set
            {
                this.SetProperty(ref this.claimResponseModel, value, nameof(this.ClaimResponseModel));
                this.AdditionalCalculations();
            }
        }

        public string ClaimNumber => this.ClaimResponseModel?.ClaimNumber;

        public int? Suffix => this.ClaimResponseModel?.ClaimantSuffix;

        public Status Status => this.ClaimResponseModel?.Status ?? default;

        public ClaimType ClaimType => this.ClaimResponseModel?.ClaimType ?? default;

        public decimal? FeeCharged => this.ClaimResponseModel?.TotalFeeCharged;

        public decimal? BenefitPaid => this.ClaimResponseModel?.TotalBenefitPaid;

        public bool ReceiptsUploaded
        {
            get => this.receiptsUploaded;
            set => this.SetProperty(ref this.receiptsUploaded, value, nameof(this.ReceiptsUploaded));
        }

        /// <summary>
        /// True when every item of the claim has an unknown payment method (the claim came in on
        /// the web), as <see cref="ClaimDetailBase{TBaseViewModel}"/>'s HasOnlyUnknownPaymentItems.
        /// </summary>
        protected bool HasConnection =>
            this.ClaimResponseModel?.Items != null
            && this.ClaimResponseModel.Items.All(item => item.PaymentMethod == ClaimPaymentMethod.Unknown);

        /// <summary>
        /// Derived view models work out their own amounts here once the claim is loaded.
        /// </summary>
        protected virtual void AdditionalCalculations()
        {
        }
    }
}
