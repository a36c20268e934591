namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Membership summary extensions.
    /// </summary>
    internal static partial class MembershipExtensions
    {
        /// <summary>
        /// Membership start dates on or before this value are treated as unset, so placeholder
        /// dates from the service are never shown.
        /// </summary>
        private static readonly DateTime MinDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Is Overseas member.
        /// </summary>
        /// <param name="checkStatus">Check status object.</param>
        /// <returns>Returns the member is overseas member or not.</returns>
        public static bool HasOverseasStatus(this MembershipSummary checkStatus)
        {
            if (checkStatus == null)
            {
                return false;
            }

            return checkStatus.IsOverseasStudent || checkStatus.IsOverseasVisitor;
        }

        /// <summary>
        /// Determines whether this instance has covers.
        /// </summary>
        /// <param name="checkStatus">Check Status.</param>
        /// <returns><c>true</c> if this instance has covers the specified checkStatus; otherwise, <c>false</c>.</returns>
        public static bool IsHospitalOnlyProduct(this MembershipSummary checkStatus)
        {
            // Overseas student memberships never count, whatever cover details they carry.
            if (checkStatus == null || checkStatus.IsOverseasStudent)
            {
                return false;
            }

            // With no cover details at all, the membership is reported as hospital only.
            if (checkStatus.ProductDetailsForCover == null)
            {
                return true;
            }

            // True when a hospital product is present and neither an ancillary nor a pharmacy
            // product is.
            return checkStatus.ProductDetailsForCover.HospitalProduct != null
            && checkStatus.ProductDetailsForCover.AncillaryProduct == null
            && checkStatus.ProductDetailsForCover.PharmacyProduct == null;
        }

        /// <summary>
        /// Gets the membership type.
        /// </summary>
        /// <param name="status">Check status object.</param>
        /// <returns>Return the family type with displaytext.</returns>
        public static string GetFamilyTypeDisplayText(this MembershipSummary status)
        {
            if (status == null || status.FamilyType == null)
            {
                return string.Empty;
            }

            // Any family type not listed here falls through to an empty string, the same as a null
            // type.
            switch (status.FamilyType.Value)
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
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the membership start date.
        /// </summary>
        /// <param name="status">Check status object.</param>
        /// <returns>returns the checkstatus membership member since date.</returns>
        public static DateTime? GetMembershipStartDate(this MembershipSummary status)
        {
            DateTime? membershipStartDate = status?.MembershipStartDate;
            // Strictly greater, so exactly 1 Jan 1900 also comes back as null.
            if (membershipStartDate.HasValue && membershipStartDate.Value > MinDate)
            {
                return membershipStartDate.Value;
            }

            return null;
        }
    }
}
