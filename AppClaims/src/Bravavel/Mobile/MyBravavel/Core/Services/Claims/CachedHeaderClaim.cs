namespace Bravavel.Mobile.MyBravavel.Core.Services.Claims
{
    using App.Claims;

    /// <summary>
    /// This is required for backwards compatibility after upgrading from Bravavel 2.1 (11 Feb 2020) to Bravavel 2.2.
    /// </summary>
    public sealed class CachedHeaderClaim : BaseClaim
    {
        #pragma warning disable CS0618 // Deprecated usages are justified in cached migration objects.

        /// <summary>
        /// Parameterless constructor for deserializing cached claims; all fields keep their
        /// defaults.
        /// </summary>
        public CachedHeaderClaim()
        {
        }

        public CachedHeaderClaim(ClaimHeader claim)
        {
            this.Number = claim.ClaimNumber;
            this.ProviderName = claim.Provider?.ProviderName;
            // A missing fee is stored as 0, so a cached claim never holds null for
            // TotalFeeCharged.
            this.TotalFeeCharged = claim.TotalFeeCharged ?? 0;
            this.DateSubmitted = claim.SubmittedDate;
            this.ClaimType = claim.ClaimType;
            this.Status = claim.Status;
            this.IsPending = claim.IsPending;
            this.ModalityId = claim.ModalityId;
            // A missing benefit is stored as 0; Equals does not compare this value.
            this.TotalBenefitPaid = claim.TotalBenefitPaid ?? 0;
        }

        /* start 8.4.0 */
        public bool IsPending { get; set; }

        /*  end  8.4.0 */
        public void UpdateFrom(ClaimHeader claim)
        {
            // Overwrites every mapped field, including IsPending, so a refreshed claim matches a
            // newly constructed one.
            this.Number = claim.ClaimNumber;
            this.ProviderName = claim.Provider?.ProviderName;
            this.TotalFeeCharged = claim.TotalFeeCharged ?? 0;
            this.DateSubmitted = claim.SubmittedDate;
            this.ClaimType = claim.ClaimType;
            this.Status = claim.Status;
            this.IsPending = claim.IsPending;
            this.ModalityId = claim.ModalityId;
            this.TotalBenefitPaid = claim.TotalBenefitPaid ?? 0;
        }

        public override bool Equals(BaseClaim other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The base comparison runs first; the fee check below only narrows it for two cached
            // claims.
            var basesEqual = base.Equals(other);

            // Only two cached claims also compare TotalFeeCharged; against any other BaseClaim the
            // base result is returned unchanged.
            if (other is CachedHeaderClaim otherCachedClaim)
            {
                // 8.4.0 added IsPending
                // Important as a pending review claim will not show the TotalFeeCharged / TotalBenefitPaid
                // NOTE: We are not testing TotalBenefitPaid here, because CachedClaims will migrate it to 0 differently to the claims from the API.
                return basesEqual
                    && this.TotalFeeCharged == otherCachedClaim.TotalFeeCharged;
            }

            return basesEqual;
        }

        #pragma warning restore CS0618
    }
}
