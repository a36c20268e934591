using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace App.Claims
{
    /// <summary>
    /// Membership Object.
    /// </summary>
    public sealed partial class Membership2 : IEquatable<Membership2>, IMembershipIdentifier, IEquatable<IMembershipIdentifier>
    {
        /// <summary>
        /// Gets or sets Membership Id.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long? MembershipId { get; set; }

        /// <summary>
        /// Gets or sets Membership suffix.
        /// </summary>
        [JsonProperty(PropertyName = "membershiSuffix")]
        public int? MembershipSuffix { get; set; }

        /// <inheritdoc />
        long? IMembershipIdentifier.MembershipNumber => MembershipId;

        /// <inheritdoc />
        int? IMembershipIdentifier.Suffix => MembershipSuffix;

        /// <summary>
        /// Gets or sets HashedMembershipIdentifier.
        /// </summary>
        [JsonProperty(PropertyName = "hashedMembershipIdentifier")]
        public string? HashedMembershipIdentifier { get; set; }

        /// <summary>
        /// Gets or sets LoggedInPersonID.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInPersonId")]
        public long? LoggedInPersonId { get; set; }

        /// <summary>
        /// Gets or sets the contributor person id.
        /// </summary>
        [JsonProperty(PropertyName = "contributorPersonId")]
        public long? ContributorPersonId { get; set; }

        /// <summary>
        /// Gets or sets the contact information.
        /// </summary>
        [JsonProperty(PropertyName = "contactInformation")]
        public ContactDetails? ContactInformation { get; set; }

        /// <summary>
        /// Gets or sets the persons covered.
        /// </summary>
        [JsonProperty(PropertyName = "personsCovered")]
        public CoveredPerson[]? PersonsCovered { get; set; }

        /// <summary>
        /// Gets or sets a value of the cover.
        /// </summary>
        [JsonProperty(PropertyName = "cover")]
        public MembershipSummary? Cover { get; set; }

        /// <summary>
        /// Gets or sets a value of member ship status.
        /// </summary>
        [JsonProperty(PropertyName = "membershipStatus")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public MembershipStatus? MembershipStatus { get; set; }

        /// <summary>
        /// Gets or sets a value of Organisation.
        /// </summary>
        [JsonProperty("organisation", NullValueHandling = NullValueHandling.Ignore)]
        public OrganisationDetails? Organisation { get; set; }

        /// <summary>
        /// Gets or sets a value of Is Corporate payroll deduction.
        /// </summary>
        [JsonProperty(PropertyName = "isCorporatePayrollDeduction")]
        public bool? IsCorporatePayrollDeduction { get; set; }

        /// <summary>
        /// Gets or sets a value when membership is  for overseas user.
        /// </summary>
        [JsonProperty(PropertyName = "isOverseasMembership")]
        public bool? IsOverseasMembership { get; set; }

        /// <summary>
        /// Gets or sets LoggedInPerson Details.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInPerson")]
        public CoveredPerson? LoggedInPerson { get; set; }

        /// <summary>
        /// Gets or sets permissions.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInPermissions")]
        [JsonConverter(typeof(SecurityPermissionsConverter))]
        public SecurityPermissions Permissions { get; set; }

        /// <summary>
        /// Gets or sets Financials object.
        /// </summary>
        [JsonProperty(PropertyName = "financials")]
        public PremiumPayment? Financials { get; set; }

        /// <summary>
        /// Gets or sets MembershipPaymentDetails.
        /// </summary>
        [JsonProperty(PropertyName = "membershipPaymentDetails")]
        public PaymentDetails3? MembershipPaymentDetails { get; set; }

        /// <summary>
        /// Gets or sets CutOffDate for claim.
        /// </summary>
        [JsonProperty(PropertyName = "cutOffDate")]
        public DateTime? CutOffDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is in arrears.
        /// </summary>
        [JsonProperty(PropertyName = "isInArrears")]
        public bool? IsInArrears { get; set; }

        /// <summary>
        /// Gets or sets IsPackagedProduct.
        /// </summary>
        [JsonProperty(PropertyName = "isPackagedProduct")]
        public bool? IsPackagedProduct { get; set; }

        /// <summary>
        /// Gets or sets connectedCareItems.
        /// </summary>
        [JsonProperty(PropertyName = "connectedCareItems")]
        public ConnectedCareStatus[]? ConnectedCareItems { get; set; }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            // The exact runtime type must match. A null obj, another IMembershipIdentifier
            // implementation or any other type returns false, so object equality means the full
            // field-by-field comparison below.
            if (obj?.GetType() != GetType())
            {
                return false;
            }

            return Equals((Membership2)obj);
        }

        /// <inheritdoc />
        public bool Equals(IMembershipIdentifier? other)
        {
            // This interface overload is looser than the full comparison. It matches on membership
            // number and suffix only, so a Membership2 and any other identifier type naming the
            // same membership are equal here even when every other field differs.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Nullable comparison applies: two null ids are equal, but a null and a value are not.
            // With MembershipId 1234 and suffix 2 on both sides, the result is true whatever the
            // hashed identifier or status holds.
            return MembershipId == other.MembershipNumber
                   && MembershipSuffix == other.Suffix;
        }

        /// <inheritdoc />
        public bool Equals(Membership2? other)
        {
            // A null argument is never equal to an instance.
            if (other is null)
            {
                return false;
            }

            // The same instance is equal to itself without walking every field.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Nested models are compared through static Equals, which handles nulls on either side
            // and then defers to each type's own Equals. ContributorPersonId is not part of this
            // comparison, so two memberships that differ only in it compare equal.
            return MembershipId == other.MembershipId
                   && MembershipSuffix == other.MembershipSuffix
                   && HashedMembershipIdentifier == other.HashedMembershipIdentifier
                   && LoggedInPersonId == other.LoggedInPersonId
                   && Equals(ContactInformation, other.ContactInformation)
                   && Equals(Cover, other.Cover)
                   && MembershipStatus == other.MembershipStatus
                   && Equals(Organisation, other.Organisation)
                   && IsCorporatePayrollDeduction == other.IsCorporatePayrollDeduction
                   && IsOverseasMembership == other.IsOverseasMembership
                   && Equals(LoggedInPerson, other.LoggedInPerson)
                   && Permissions == other.Permissions
                   && Equals(Financials, other.Financials)
                   && Equals(MembershipPaymentDetails, other.MembershipPaymentDetails)
                   && CutOffDate == other.CutOffDate
                   && IsInArrears == other.IsInArrears
                   && IsPackagedProduct == other.IsPackagedProduct
                   && Equals(ConnectedCareItems, other.ConnectedCareItems)

                   // To produce consistent sequencing of actions and case file changes, re-ordering triggers a data change
                   // so that the app can perform any actions associated with that change
                   && ((PersonsCovered != null
                        && other.PersonsCovered != null
                        && PersonsCovered.SequenceEqual(other.PersonsCovered))
                       || (PersonsCovered == null
                           && other.PersonsCovered == null));
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = default(HashCode);

            // Every field added here must also take part in Equals. Otherwise equal instances
            // could produce different hash codes and break dictionary and set lookups.
            hashCode.Add(MembershipId);
            hashCode.Add(MembershipSuffix);
            hashCode.Add(HashedMembershipIdentifier);
            hashCode.Add(LoggedInPersonId);
            hashCode.Add(ContactInformation);
            // PersonsCovered goes in the hash as its elements in sequence, not as the array object
            // itself.
            foreach (var person in PersonsCovered ?? Array.Empty<CoveredPerson>())
            {
                hashCode.Add(person);
            }
            hashCode.Add(Cover);
            hashCode.Add(MembershipStatus);
            hashCode.Add(Organisation);
            hashCode.Add(IsCorporatePayrollDeduction);
            hashCode.Add(IsOverseasMembership);
            hashCode.Add(LoggedInPerson);
            hashCode.Add(Permissions);
            hashCode.Add(Financials);
            hashCode.Add(MembershipPaymentDetails);
            hashCode.Add(CutOffDate);
            hashCode.Add(IsInArrears);
            hashCode.Add(IsPackagedProduct);
            hashCode.Add(ConnectedCareItems);

            return hashCode.ToHashCode();
        }

        /// <summary>
        ///  Compares whether or not two memberships are equal.
        /// </summary>
        /// <param name="membership1">First membership.</param>
        /// <param name="membership2">Second membership.</param>
        /// <returns>True if they are equal, false otherwise.</returns>
        public static bool operator ==(Membership2? membership1, Membership2? membership2)
        {
            // Two references to the same instance, including two nulls, are equal without calling
            // Equals.
            if (ReferenceEquals(membership1, membership2))
            {
                return true;
            }

            // Past the reference check, at most one side can be null, so any null here means the
            // operands differ.
            if (membership1 is null || membership2 is null)
            {
                return false;
            }

            // This delegates to the full field-by-field comparison, not the identifier-only
            // overload.
            return membership1.Equals(membership2);
        }

        /// <summary>
        ///  Compares whether or not two memberships are not equal.
        /// </summary>
        /// <param name="membership1">First membership.</param>
        /// <param name="membership2">Second membership.</param>
        /// <returns>True if they are not equal, false otherwise.</returns>
        public static bool operator !=(Membership2? membership1, Membership2? membership2) =>
            !(membership1 == membership2);
    }
}
