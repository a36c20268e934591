using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    /// <summary>
    /// A membership.
    /// </summary>
    public sealed class MembershipInfo : System.IEquatable<MembershipInfo>, IMemberIdentity, System.IEquatable<IMemberIdentity>
    {
        /// <summary>
        /// Gets or sets the id of the current membership.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long? MembershipId { get; set; }

        /// <summary>
        /// Gets or sets the suffix of the current membership.
        /// </summary>
        [JsonProperty(PropertyName = "membershiSuffix")]
        public int? MembershipSuffix { get; set; }

        /// <summary>
        /// Gets the membership number.
        /// </summary>
        long? IMemberIdentity.MembershipNumber => this.MembershipId;

        /// <summary>
        /// Gets the membership suffix.
        /// </summary>
        int? IMemberIdentity.Suffix => this.MembershipSuffix;

        /// <summary>
        /// Gets or sets the hashed membership identifier.
        /// </summary>
        [JsonProperty(PropertyName = "hashedMembershipIdentifier")]
        public string HashedMembershipIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the person id of the person who is logged in.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInPersonId")]
        public long? LoggedInPersonId { get; set; }

        /// <summary>
        /// Gets or sets the contributor person id of the membership.
        /// </summary>
        [JsonProperty(PropertyName = "contributorPersonId")]
        public long? ContributorPersonId { get; set; }

        /// <summary>
        /// Gets or sets the contact information of the membership.
        /// </summary>
        /// <value>
        /// The contact information.
        /// </value>
        [JsonProperty(PropertyName = "contactInformation")]
        public ContactDetails ContactInformation { get; set; }

        /// <summary>
        /// Gets or sets all the persons in the current membership.
        /// </summary>
        [JsonProperty(PropertyName = "personsCovered")]
        public CoveredPerson[] PersonsCovered { get; set; }

        /// <summary>
        /// Gets or sets the cover information.
        /// </summary>
        /// <value>
        /// The cover information.
        /// </value>
        [JsonProperty(PropertyName = "cover")]
        public PolicyDetails Cover { get; set; }

        /// <summary>
        /// Gets or sets the membership status.
        /// </summary>
        [JsonProperty(PropertyName = "membershipStatus")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public MembershipStatus? MembershipStatus { get; set; }

        /// <summary>
        /// Gets or sets the organisation that the membership belongs to.
        /// </summary>
        [JsonProperty("organisation", NullValueHandling = NullValueHandling.Ignore)]
        public OrganisationDetails Organisation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the membership is a corporate payroll deduction.
        /// </summary>
        /// <value>
        /// A value indicating whether the membership is a corporate payroll deduction.
        /// </value>
        [JsonProperty(PropertyName = "isCorporatePayrollDeduction")]
        public bool? IsCorporatePayrollDeduction { get; set; }

        /// <summary>
        /// Gets or sets overseas membership flag.
        /// </summary>
        [JsonProperty(PropertyName = "isOverseasMembership")]
        public bool? IsOverseasMembership { get; set; }

        /// <summary>
        /// Gets or sets detail about logged in person.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInPerson")]
        public CoveredPerson LoggedInPerson { get; set; }

        /// <summary>
        /// Gets or sets permissions about logged in person.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInPermissions")]
        [JsonConverter(typeof(SecurityPermissionsConverter))]
        public SecurityPermissions Permissions { get; set; }

        /// <summary>
        /// Gets or sets financial details, details about cost and payments.
        /// </summary>
        [JsonProperty(PropertyName = "financials")]
        public PaymentDetails5 Financials { get; set; }

        /// <summary>
        /// Gets or sets details regarding membership payments.
        /// </summary>
        [JsonProperty(PropertyName = "membershipPaymentDetails")]
        public CoverPremiumDetails MembershipPaymentDetails { get; set; }

        /// <summary>
        /// Gets or sets cut off date.
        /// </summary>
        [JsonProperty(PropertyName = "cutOffDate")]
        public DateTime? CutOffDate { get; set; }

        /// <summary>
        /// Gets or sets flag to determine if current member is in arrears.
        /// </summary>
        [JsonProperty(PropertyName = "isInArrears")]
        public bool? IsInArrears { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current membership is a packaged product.
        /// </summary>
        [JsonProperty(PropertyName = "isPackagedProduct")]
        public bool? IsPackagedProduct { get; set; }

        /// <summary>
        /// Gets or sets connected care info.
        /// </summary>
        [JsonProperty(PropertyName = "connectedCareItems")]
        public ConnectedCare2[] ConnectedCareItems { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj) => this.Equals(obj as MembershipInfo);

        /// <inheritdoc/>
        public bool Equals([AllowNull] IMemberIdentity other) => other is not null && (ReferenceEquals(this, other) || (this.MembershipId == other.MembershipNumber && this.MembershipSuffix == other.Suffix));

        /// <inheritdoc/>
        public bool Equals([AllowNull] MembershipInfo other) => other is not null && (ReferenceEquals(this, other) || (this.MembershipId == other.MembershipId && this.MembershipSuffix == other.MembershipSuffix && this.HashedMembershipIdentifier == other.HashedMembershipIdentifier && this.LoggedInPersonId == other.LoggedInPersonId && Equals(this.ContactInformation, other.ContactInformation) && Equals(this.Cover, other.Cover) && this.MembershipStatus == other.MembershipStatus && Equals(this.Organisation, other.Organisation) && this.IsCorporatePayrollDeduction == other.IsCorporatePayrollDeduction && this.IsOverseasMembership == other.IsOverseasMembership && Equals(this.LoggedInPerson, other.LoggedInPerson) && this.Permissions == other.Permissions && Equals(this.Financials, other.Financials) && Equals(this.MembershipPaymentDetails, other.MembershipPaymentDetails) && this.CutOffDate == other.CutOffDate && this.IsInArrears == other.IsInArrears && this.IsPackagedProduct == other.IsPackagedProduct && Equals(this.ConnectedCareItems, other.ConnectedCareItems) && ((this.PersonsCovered != null && other.PersonsCovered != null && this.PersonsCovered.SequenceEqual(other.PersonsCovered)) || (this.PersonsCovered is null && other.PersonsCovered is null))));

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // System.HashCode is seeded randomly per process, so this value is only stable within
            // one app run and must not be stored or sent to the server. Every field folded in here
            // must also take part in Equals(MembershipInfo), otherwise two equal records could
            // hash differently.
            var hashCode = default(System.HashCode);
            // ContributorPersonId is left out of both Equals and the hash, so two records that
            // differ only in it are equal and hash alike.
            hashCode.Add(this.MembershipId);
            hashCode.Add(this.MembershipSuffix);
            // Strings are hashed with the default ordinal comparer, matching the case-sensitive
            // ordinal == used for this field in Equals.
            hashCode.Add(this.HashedMembershipIdentifier);
            hashCode.Add(this.LoggedInPersonId);
            hashCode.Add(this.ContactInformation);
            foreach (var person in this.PersonsCovered ?? Array.Empty<CoveredPerson>())
            {
                hashCode.Add(person);
            }
            hashCode.Add(this.Cover);
            hashCode.Add(this.MembershipStatus);
            hashCode.Add(this.Organisation);
            hashCode.Add(this.IsCorporatePayrollDeduction);
            hashCode.Add(this.IsOverseasMembership);
            hashCode.Add(this.LoggedInPerson);
            hashCode.Add(this.Permissions);
            hashCode.Add(this.Financials);
            hashCode.Add(this.MembershipPaymentDetails);
            hashCode.Add(this.CutOffDate);
            hashCode.Add(this.IsInArrears);
            hashCode.Add(this.IsPackagedProduct);
            // object.Equals on two arrays compares references, and an array is also hashed by
            // reference, so ConnectedCareItems match only when both records hold the same array
            // instance or both hold null.
            hashCode.Add(this.ConnectedCareItems);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Membership comparison operator.
        /// </summary>
        /// <param name="membership1">Membership 1.</param>
        /// <param name="membership2">Membership 2.</param>
        /// <returns>A value indicating whether both membership are equal.</returns>
        public static bool operator ==(MembershipInfo membership1, MembershipInfo membership2)
        {
            // ReferenceEquals is used rather than == so this check does not call back into this
            // operator. Two nulls are caught here and count as equal, and the same instance
            // returns true without comparing any fields.
            if (ReferenceEquals(membership1, membership2))
            {
                return true;
            }

            // At this point at most one side can be null. Returning false here keeps Equals from
            // being called on a null instance.
            if (membership1 is null || membership2 is null)
            {
                return false;
            }

            // The static type picks the Equals(MembershipInfo) overload, so every field is
            // compared, not just the number and suffix that Equals(IMemberIdentity) checks.
            return membership1.Equals(membership2);
        }

        /// <summary>
        /// Membership inequality operator.
        /// </summary>
        /// <param name="membership1">Membership 1.</param>
        /// <param name="membership2">Membership 2.</param>
        /// <returns>A value indicating whether both memberships are not equal.</returns>
        public static bool operator !=(MembershipInfo membership1, MembershipInfo membership2) => !(membership1 == membership2);
    }
}
