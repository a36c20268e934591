/*
 * Maps a membership JSON object onto typed properties through Newtonsoft.Json attributes. It holds
 * contact, cover, payment, organisation and logged-in person data alongside many boolean access
 * flags. Each property is read and written on its own, with no member depending on another or
 * requiring any order. Nested objects are held as their own types. A JSON key that is absent
 * leaves the property at its type's default: null, false, 0 or DateTime.MinValue.
 */
namespace App.Claims
{
	using Newtonsoft.Json;

	#pragma warning disable
	
	internal sealed class MembershipProfile
	{
		[JsonProperty("contactInformation")]
		public ContactDetails ContactInformation { get; set; }

		[JsonProperty("requiresAddressVerification")]
		public bool RequiresAddressVerification { get; set; }

		[JsonProperty("role")]
		public string Role { get; set; }

		/// <summary>
		/// Non-nullable numbers such as this read as 0 when the key is absent, so a 0 cannot be
		/// told apart from a missing value.
		/// </summary>
		[JsonProperty("membershipId")]
		public long MembershipId { get; set; }

		/// <summary>
		/// Binds only to the JSON key exactly as spelled here; altering that spelling leaves this
		/// property at 0.
		/// </summary>
		[JsonProperty("membershiSuffix")]
		public int MembershipSuffix { get; set; }

		[JsonProperty("hashedMembershipIdentifier")]
		public string HashedMembershipIdentifier { get; set; }

		[JsonProperty("contributorPersonId")]
		public long ContributorPersonId { get; set; }

		[JsonProperty("loggedInPersonId")]
		public long LoggedInPersonId { get; set; }

		/// <summary>
		/// An absent key leaves DateTime.MinValue, and a JSON null cannot be assigned to this
		/// non-nullable type.
		/// </summary>
		[JsonProperty("lastLoginDateTime")]
		public System.DateTime LastLoginDateTime { get; set; }

		/// <summary>
		/// Stays null rather than empty when the key is absent, so callers iterating it need a null
		/// check.
		/// </summary>
		[JsonProperty("personsCovered")]
		public PersonDetails[] PersonsCovered { get; set; }

		[JsonProperty("cover")]
		public PolicyDetails Cover { get; set; }

		[JsonProperty("membershipStatus")]
		public string MembershipStatus { get; set; }

		[JsonProperty("organisation")]
		public OrganisationDetails Organisation { get; set; }

		[JsonProperty("membershipPaymentDetails")]
		public CoverPremiumDetails MembershipPaymentDetails { get; set; }

		[JsonProperty("isCorporateSplitBillSubGroup")]
		public bool IsCorporateSplitBillSubGroup { get; set; }

		[JsonProperty("isCorporatePayrollDeduction")]
		public bool IsCorporatePayrollDeduction { get; set; }

		[JsonProperty("isCorporateNonVoluntary")]
		public bool IsCorporateNonVoluntary { get; set; }

		[JsonProperty("corporateRebateAccessLevel")]
		public string CorporateRebateAccessLevel { get; set; }

		[JsonProperty("hasStudentCover")]
		public bool HasStudentCover { get; set; }

		[JsonProperty("allowOnlineClaimForLoggedInPerson")]
		public bool AllowOnlineClaimForLoggedInPerson { get; set; }

		[JsonProperty("isOverseasMembership")]
		public bool IsOverseasMembership { get; set; }

		[JsonProperty("isNotCovered")]
		public bool IsNotCovered { get; set; }

		[JsonProperty("allowAccessToEstimates")]
		public bool AllowAccessToEstimates { get; set; }

		[JsonProperty("enablePregnancy")]
		public bool EnablePregnancy { get; set; }

		[JsonProperty("loggedInUserIsContributor")]
		public bool LoggedInUserIsContributor { get; set; }

		[JsonProperty("isPackagedProduct")]
		public bool IsPackagedProduct { get; set; }

		[JsonProperty("isInArrears")]
		public bool IsInArrears { get; set; }

		/// <summary>
		/// The same DateTime defaulting as the last login time applies here.
		/// </summary>
		[JsonProperty("cutOffDate")]
		public System.DateTime CutOffDate { get; set; }

		[JsonProperty("financials")]
		public PaymentDetails5 Financials { get; set; }

		[JsonProperty("currentIncomeTier")]
		public string CurrentIncomeTier { get; set; }

		[JsonProperty("allowAccessToPayments")]
		public bool AllowAccessToPayments { get; set; }

		[JsonProperty("isHealthTapAccessAllowed")]
		public bool IsHealthTapAccessAllowed { get; set; }

		[JsonProperty("corporateSubsidised")]
		public bool CorporateSubsidised { get; set; }

		[JsonProperty("loggedInPerson")]
		public PersonDetails LoggedInPerson { get; set; }

		/// <summary>
		/// This is also null, not empty, when the key is absent.
		/// </summary>
		[JsonProperty("loggedInPermissions")]
		public string[] LoggedInPermissions { get; set; }

		[JsonProperty("loyaltyToken")]
		public string LoyaltyToken { get; set; }
	}
}
