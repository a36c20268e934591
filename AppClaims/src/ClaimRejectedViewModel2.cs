using System;

namespace App.Claims
{
    /// <summary>
    /// View model for a rejected claim. All of its behaviour comes from ClaimViewModelBase. The
    /// constructor only forwards the lazily resolved services to the base class, in the same order
    /// as the base class expects them. This class adds no state, so any rejected-specific data or
    /// commands must be added here rather than in the base class, where they would also apply to
    /// the paid, pending and posted screens.
    /// </summary>
    public sealed class ClaimRejectedViewModel2 : ClaimViewModelBase<ClaimRejectedViewModel2>
    {
        /// <summary>
        /// The view name.
        /// </summary>
        public const string RejectedClaimStatus = "standard.claim.rejected";

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimRejectedViewModel2" /> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="attachmentSourceProvider">The attachment source provider.</param>
        /// <param name="imageService">The image service.</param>
        /// <param name="fileService">The file service.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="remoteConfiguration">The remote configuration.</param>
        /// <param name="connectivityService">The connectivity service.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="claimsLookupService">The claims lookup service.</param>
        public ClaimRejectedViewModel2(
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
            : base(dialogService, attachmentSourceProvider, imageService, fileService, membershipService, remoteConfiguration, connectivityService, analyticsTracker, mainThreadDispatcher, claimsLookupService)
        {
        }
    }
}
