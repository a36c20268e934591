using System;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Generic Question Procedure.
	/// </summary>
	public class DentalProcedure : IEquatable<DentalProcedure>
	{
		/// <summary>
		/// Gets or sets the item identifier.
		/// </summary>
		/// <value>The item identifier.</value>
		[JsonProperty("itemId")]
		public long ItemId { get; set; }

		/// <summary>
		/// Gets or sets the procedure code.
		/// </summary>
		/// <value>The procedure code.</value>
		[JsonProperty("procedureCode")]
		public string ProcedureCode { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[JsonProperty("description")]
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the modality identifier.
		/// </summary>
		/// <value>The modality identifier.</value>
		[JsonProperty("modalityId")]
		public long ModalityId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see
		/// cref="T:App.Claims.DentalProcedure"/> tooth id required.
		/// </summary>
		/// <value><c>true</c> if tooth id required; otherwise, <c>false</c>.</value>
		[JsonProperty("toothIdRequired")]
		public bool ToothIdRequired { get; set; }

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// A null code or description is formatted as an empty string, so the output keeps its
			// colon separator.
			return string.Format("{0}: {1}", ProcedureCode, Description);
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns><c>true</c> if the current object is equal to the <paramref name="other"/> parameter; otherwise,
		/// <c>false</c>.</returns>
		public virtual bool Equals(DentalProcedure other)
		{
			// A null argument is never equal, so a comparison against null returns false instead
			// of throwing.
			if (other is null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// Field-by-field equality: the static object.Equals call on the strings treats two
			// nulls as equal and a single null as unequal, without calling a method on a null
			// reference.
			return ToothIdRequired == other.ToothIdRequired
				&& Equals(ProcedureCode, other.ProcedureCode)
				&& Equals(Description, other.Description)
				&& ItemId == other.ItemId
				&& ModalityId == other.ModalityId;
		}

		/// <summary>
		/// Indicates whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// <see langword="true" /> if the specified object is equal to the current object; otherwise, <see langword="false" />.
		/// </returns>
		/// <param name="obj">The specified object to compare with the current object. </param>
		public override bool Equals(object obj)
		{
			// Accepts any DentalProcedure, including subclasses, then defers to the typed overload
			// so both Equals paths agree.
			return ReferenceEquals(this, obj) || (obj is DentalProcedure other && Equals(other));
		}

		/// <summary>
		/// Serves as the default hash function.
		/// </summary>
		/// <returns>A hash code for the current object.</returns>
		public override int GetHashCode()
		{
			// Hashes the same five fields that Equals compares, so procedures that compare equal
			// land in the same bucket of a dictionary or set; a field added to one must be added
			// to the other.
			return HashCode.Combine(ItemId, ProcedureCode, Description, ModalityId, ToothIdRequired);
		}

		/// <summary>
		/// Operator ==.
		/// </summary>
		/// <param name="left">Left.</param>
		/// <param name="right">Right.</param>
		public static bool operator ==(DentalProcedure left, DentalProcedure right)
		{
			// Routes through object.Equals, which handles nulls on either side before dispatching
			// to the overridden Equals, so the operator never dereferences a null operand.
			return Equals(left, right);
		}

		/// <summary>
		/// Operator !=.
		/// </summary>
		/// <param name="left">Left.</param>
		/// <param name="right">Right.</param>
		public static bool operator !=(DentalProcedure left, DentalProcedure right)
		{
			return !Equals(left, right);
		}
	}
}
