using System;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace Bravavel.Mobile.MyBravavel.Core.Services.Claims
{
    /// <summary>
    /// Base Claim record.
    /// </summary>
    public abstract class BaseClaim : IEquatable<BaseClaim>
    {
        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the name of the provider.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// Gets or sets the name of the referring provider.
        /// </summary>
        public string ReferringProviderName { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public Networking.Models.Claim.Status Status { get; set; }

        /// <summary>
        /// Gets or sets the date submitted.
        /// </summary>
        public DateTime DateSubmitted { get; set; }

        /// <summary>
        /// Gets or sets the total benefit paid.
        /// </summary>
        public decimal TotalBenefitPaid { get; set; }

        /// <summary>
        /// Gets or sets the total fee charged.
        /// </summary>
        public decimal TotalFeeCharged { get; set; }

        /// <summary>
        /// Gets or sets the claim type.
        /// </summary>
        public ClaimType ClaimType { get; set; }

        /// <summary>
        /// Gets or sets the formtype.
        /// </summary>
        public ClaimFormType? FormType { get; set; }

        public ClaimStage UnSubmittedStatus { get; set; }

        /// <summary>
        /// Gets or sets the modality identifier.
        /// </summary>
        public int? ModalityId { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the claim has not been submitted yet.
        /// </summary>
        public bool IsUnSubmitted { get; set; }

        /// <summary>
        /// Gets the claim reference text.
        /// </summary>
        /// <returns>text</returns>
        public string GetClaimReferenceText()
        {
            // Unknown claims get no type prefix, so the Unknown case of ClaimTypeDisplayText is
            // never reached from here.
            if (ClaimType == ClaimType.Unknown)
            {
                return Constants.Claims.Reference + Number;
            }

            // The prefix comes from localized resources. A type outside the four handled cases
            // adds an empty prefix, giving the same text as the Unknown branch, and a null Number
            // adds nothing to the concatenation.
            return ClaimTypeDisplayText(ClaimType) + Constants.Claims.Reference + Number;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object? obj)
        {
            // Delegates to the typed overload so a subclass overriding it also decides object
            // equality; anything that is not a BaseClaim is never equal.
            return obj is BaseClaim claim && this.Equals(claim);
        }

        /// <summary>
        /// Determines whether the specified <see cref="BaseClaim" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="BaseClaim" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Equals(BaseClaim? other)
        {
            // A null claim is never equal to an instance.
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Claims match on provider, calendar day of submission (time of day is ignored),
            // modality and fee charged. The number only has to agree when both claims carry one,
            // so a claim with a null or empty number matches a numbered claim that agrees on the
            // other fields. ClaimType, FormType and TotalBenefitPaid play no part in the match.
            return ProviderName == other.ProviderName
                && DateSubmitted.Date == other.DateSubmitted.Date
                && ModalityId == other.ModalityId
                && TotalFeeCharged == other.TotalFeeCharged
                && (string.IsNullOrEmpty(Number)
                    || string.IsNullOrEmpty(other.Number)
                    || Number == other.Number);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            return HashCode.Combine(ProviderName, DateSubmitted.Date, ModalityId, TotalFeeCharged);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>Returns if claims are equal or not</returns>
        public static bool operator ==(BaseClaim left, BaseClaim right)
        {
            // object.Equals returns true for two nulls and false when only one is null before
            // calling Equals, so neither operand needs a null check here.
            return object.Equals(left, right);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>Returns if claims are equal or not.</returns>
        public static bool operator !=(BaseClaim left, BaseClaim right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Claims the type display text.
        /// </summary>
        /// <param name="claimType">Type of the claim.</param>
        /// <returns>returns claim type</returns>
        private static string ClaimTypeDisplayText(ClaimType claimType)
        {
            switch (claimType)
            {
                case ClaimType.Extras:
                    return Resources.AppResources.ClaimTypeExtras;
                case ClaimType.Hospital:
                    return Resources.AppResources.ClaimTypeHospital;
                case ClaimType.Medical:
                    return Resources.AppResources.ClaimTypeMedical;
                case ClaimType.Unknown:
                    return Resources.AppResources.ClaimTypeUnknown;
                default:
                    return string.Empty;
            }
        }
    }
}
