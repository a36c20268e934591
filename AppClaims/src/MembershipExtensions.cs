/*
 * Answers display and branching questions about a PolicyDetails: whether it is overseas cover or
 * hospital-only cover, its family-type label, and a usable membership start date. The methods
 * share no state and can be called in any order. Each treats a null contract as "no answer"
 * (false, an empty string or null) instead of throwing.
 */
namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Extension methods for policy details.
    /// </summary>
    internal static partial class MembershipExtensions
    {
        /// <summary>
        /// Whether the contract is overseas.
        /// </summary>
        /// <param name="contract">Policy details.</param>
        /// <returns>Result.</returns>
        public static bool IsOverseasCover(this PolicyDetails contract)
        {
            if (contract == null)
            {
                return false;
            }

            // Either overseas flag being true is enough; any other value counts as not overseas.
            return contract.IsOverseasStudent is true || contract.IsOverseasVisitor is true;
        }

        /// <summary>
        /// Checks if the contract is hospital only.
        /// Hospital (i.e. no Pharmacy Or Ancillary).
        /// </summary>
        /// <param name="contract">Policy details.</param>
        /// <returns>Result.</returns>
        public static bool IsHospitalOnlyCover(this PolicyDetails contract)
        {
            // Overseas students are never hospital-only, even without product details, while
            // overseas visitors are not excluded here and carry on to the product checks.
            if (contract == null || contract.IsOverseasStudent is true)
            {
                return false;
            }

            if (contract.ProductDetailsForCover == null)
            {
                // When there is no product breakdown at all, the contract is assumed to be
                // hospital-only.
                return true;
            }
            else
            {
                // Needs a hospital product with no ancillary or pharmacy product; for example,
                // hospital plus pharmacy gives false.
                return contract.ProductDetailsForCover.HospitalProduct != null &&
                    contract.ProductDetailsForCover.AncillaryProduct == null &&
                    contract.ProductDetailsForCover.PharmacyProduct == null;
            }
        }

        /// <summary>
        /// Family type display text.
        /// </summary>
        /// <param name="contract">Policy details.</param>
        /// <returns>Result.</returns>
        public static string GetFamilyTypeDisplayText(this PolicyDetails contract)
        {
            // A null contract makes this switch value null, which falls to the default and gives
            // an empty string.
            switch (contract?.FamilyType)
            {
                case FamilyType.Single:
                    return AppResources.FamilyTypeDisplayTextSingle;
                case FamilyType.Couple:
                    return AppResources.FamilyTypeDisplayTextCouple;
                case FamilyType.Family:
                    return AppResources.FamilyTypeDisplayTextFamily;
                case FamilyType.SingleParent:
                    return AppResources.FamilyTypeDisplayTextSingleParent;
                case FamilyType.FamilyPlus:
                    return AppResources.FamilyTypeDisplayTextFamilyPlus;
                case FamilyType.SingleParentPlus:
                    return AppResources.FamilyTypeDisplayTextSingleParentPlus;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the membership start date.
        /// </summary>
        /// <param name="contract">Policy details.</param>
        /// <returns>Datetime</returns>
        public static DateTime? GetValidMembershipStartDate(this PolicyDetails contract)
        {
            DateTime? date = contract?.MembershipStartDate;
            DateTime invalidDate = new DateTime(1900, 01, 01);

            // Only dates strictly later than the cutoff are returned; the cutoff itself, anything
            // earlier, or a missing date give null.
            if (date != null && date > invalidDate)
            {
                return date;
            }

            return null;
        }
    }
}
