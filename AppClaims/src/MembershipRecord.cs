namespace App.Claims
{
	using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
	using Newtonsoft.Json;

	#pragma warning disable

	/// <summary>
	/// Two equality rules apply. Against any IMemberIdentity, only member number and suffix count.
	/// Against another MembershipRecord, all five properties count, and GetHashCode follows that
	/// stricter rule.
	/// </summary>
	public sealed partial class MembershipRecord
		: System.IEquatable<MembershipRecord>, IMemberIdentity, System.IEquatable<IMemberIdentity>
	{
		[JsonProperty("packageName")]
		public string ProductName { get; set; }

		[JsonProperty("memberNumber")]
		public long? MembershipNumber { get; set; }

		[JsonProperty("suffix")]
		public int? Suffix { get; set; }

		[JsonProperty("reference")]
		public string Reference { get; set; }

		/// <summary>
		/// The custom converter reads the status into a nullable enum rather than the default enum
		/// handling.
		/// </summary>
		[JsonProperty("personRelationshipStatus")]
		[JsonConverter(typeof(NullableEnumConverter))]
		public PolicyStatus? Status { get; set; }

		/// <summary>
		/// Indicates whether the current <see cref="MembershipRecord"/> is equal to another <see cref="IMemberIdentity"/>.
		/// </summary>
		/// <param name="other">The other <see cref="IMemberIdentity"/> to compare with.</param>
		/// <returns>A value that indicates whether the current <see cref="MembershipRecord"/> is equal to <paramref name="other"/>.</returns>
		public bool Equals(IMemberIdentity other)
		{
			if (other == null)
			{
				return false;
			}

			// The == here is reference equality because this type declares no operator overload,
			// so it is only a shortcut for the same instance.
			if (this == other)
			{
				return true;
			}

			// Two null numbers with equal suffixes compare as equal, because lifted == on
			// nullables treats null == null as true.
			return
				this.MembershipNumber == other.MembershipNumber &&
				this.Suffix == other.Suffix;
		}

		/// <summary>
		/// Indicates whether the current <see cref="MembershipRecord"/> is equal to another <see cref="MembershipRecord"/>.
		/// </summary>
		/// <param name="other">The other <see cref="MembershipRecord"/> to compare with.</param>
		/// <returns>A value that indicates whether the current <see cref="MembershipRecord"/> is equal to <paramref name="other"/>.</returns>
		public bool Equals(MembershipRecord other)
		{
			if (other == null)
			{
				return false;
			}

			if (this == other)
			{
				return true;
			}

			// Strings compare by value. Nullable members compare as lifted equality, so null
			// equals only null.
			return
				this.ProductName == other.ProductName &&
				this.MembershipNumber == other.MembershipNumber &&
				this.Suffix == other.Suffix &&
				this.Reference == other.Reference &&
				this.Status == other.Status;
		}

		/// <summary>
		/// Indicates whether the current <see cref="MembershipRecord"/> is equal to another object.
		/// </summary>
		/// <param name="obj">An object to compare with this object.</param>
		/// <returns> A value that indicates whether the current <see cref="MembershipRecord"/> is equal to <paramref name="obj"/>.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			// Requiring the exact runtime type keeps Equals(object) from matching an
			// IMemberIdentity that is not a MembershipRecord, even if its number and suffix match.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return this.Equals((MembershipRecord)obj);
		}

		/// <summary>
		/// Serves as the hash function for the current instance.
		/// </summary>
		/// <returns>A hash code value.</returns>
		public override int GetHashCode()
		{
			// This combines the same five fields as Equals(MembershipRecord), so records that are
			// equal hash alike. Records equal only by number and suffix may hash differently.
			return System.HashCode.Combine(this.ProductName, this.MembershipNumber, this.Suffix, this.Reference, this.Status);
		}
	}
}
