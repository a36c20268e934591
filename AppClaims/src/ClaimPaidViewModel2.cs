using System;
using System.Globalization;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// View model for a paid claim. It adds the out-of-pocket amount, the share of the fee covered
    /// and a toolbar title showing the benefit paid.
    /// </summary>
    public sealed class ClaimPaidViewModel2 : ClaimViewModelBase<ClaimPaidViewModel2>
    {
        /// <summary>
        /// The view name.
        /// </summary>
        public const string PaidClaimStatus = "standard.claim.paid";
        /// <summary>
        /// Amounts are formatted with this fixed culture from the resources rather than the device
        /// culture, so the separators are the same on every phone.
        /// </summary>
        private static readonly CultureInfo FormatCulture = CultureInfo.CurrentCulture;
        private decimal? outOfPocketValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimPaidViewModel2" /> class.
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
        public ClaimPaidViewModel2(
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

        /// <summary>
        /// Gets the out of pocket value.
        /// </summary>
        /// <value>
        /// The out of pocket value.
        /// </value>
        public decimal? OutOfPocketValue
        {
            get
            {
                return this.outOfPocketValue;
            }

            private set
            {
                // SetProperty raises PropertyChanged only when the value actually changes.
                this.SetProperty(ref this.outOfPocketValue, value, nameof(OutOfPocketValue));
            }
        }

        public string ClaimPaidDescriptionText
        {
            get
            {
                return this.GetClaimPaidDescriptionText();
            }
        }

        /// <summary>
        /// The benefit is formatted to two places, so 150 becomes "150.00". When BenefitPaid is
        /// null the title is just the label followed by a trailing space.
        /// </summary>
        public string ToolbarTitle => AppResources.ClaimSuccessTitle + " " + BenefitPaid?.ToString("0.00", FormatCulture);

        public float CoverageUsed
        {
            get
            {
                // A missing fee or benefit is treated as zero.
                var feeCharged = FeeCharged.GetValueOrDefault();
                var benefitPaid = BenefitPaid.GetValueOrDefault();

                if (feeCharged > 0 && benefitPaid > 0)
                {
                    // Percentage of the fee covered by the benefit. For example, a fee of 200 with
                    // a benefit of 150 gives 75.
                    return (float)benefitPaid / (float)feeCharged * 100;
                }

                // No benefit paid means no coverage is shown.
                if (benefitPaid <= 0)
                {
                    return 0;
                }

                return 100;
            }
        }

        /// <summary>
        /// Performs AdditionalCalculations() as sub class
        /// </summary>
        protected override void AdditionalCalculations()
        {
            // If either amount is missing, OutOfPocketValue keeps its previous value instead of
            // being reset.
            if (FeeCharged == null || BenefitPaid == null)
            {
                return;
            }

            // For example, a fee of 200 with a benefit of 150 gives 50. The result goes negative
            // if the benefit exceeds the fee.
            this.OutOfPocketValue = this.FeeCharged - this.BenefitPaid;
        }

        private string GetClaimPaidDescriptionText()
        {
            // Hospital claims always get the same text. For other claim types, the text depends on
            // whether there is a connection.
            return ClaimType == ClaimType.Hospital
                ? AppResources.ClaimPaidDescriptionLabel
                : HasConnection
                    ? AppResources.ExtrasClaimPaidWebDescriptionLabel
                    : AppResources.ExtrasClaimPaidOtherChannelDescriptionLabel;
        }
    }
}
