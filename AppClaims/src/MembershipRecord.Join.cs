namespace App.Claims
{
	using Newtonsoft.Json;

	/// <summary>
	/// MembershipRecord under the names AccessVerificationFlow2 (as Policy2) reads it by; the last two exist
	/// nowhere else and are written from its callers (they are copied from one policy to another, never sent).
	/// </summary>
	public sealed partial class MembershipRecord
	{
		[JsonIgnore]
		public long? MembershipId => this.MembershipNumber;

		[JsonIgnore]
		public long? AlternateIdentifier => this.MembershipNumber;

		[JsonIgnore]
		public int? GroupNumber => this.Suffix;

		[JsonIgnore]
		public string LinkedMembershipKey => this.Reference;

		[JsonIgnore]
		public string MembershipProductCode
		{
			get => this.ProductName;
			set => this.ProductName = value;
		}

		[JsonIgnore]
		public Bravavel.Core.Enums.MembershipStatus? MembershipStatus { get; set; }

		[JsonIgnore]
		public System.DateTime? CommencementDate { get; set; }
	}
}

namespace Bravavel.Core.Enums
{
	/// <summary>
	/// A linked membership's eligibility, as AccessVerificationFlow2 compares it (no file defines it).
	/// </summary>
	public enum MembershipStatus
	{
		EligibleAndAccepted,
		EligibleWithOutstandingTerms,
		NotEligibleWithOutstandingTerms,
	}
}
