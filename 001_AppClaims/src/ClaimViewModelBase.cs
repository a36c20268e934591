namespace App.Claims
{
    using System;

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

        /// <summary>
        /// Derived view models work out their own amounts here once the claim is loaded.
        /// </summary>
        protected virtual void AdditionalCalculations()
        {
        }
    }
}
