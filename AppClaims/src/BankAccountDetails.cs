/*
 * Holds a bank account's institution, branch, BSB, account name and account number as mutable
 * strings, serialized by Newtonsoft.Json under camelCase names. Equality and hashing both read the
 * same five properties, so instances with matching strings compare equal and hash alike.
 */
namespace App.Claims
{
    public sealed class BankAccountDetails : global::System.IEquatable<BankAccountDetails>
    {
		string financialInstitutionName;
		string branchName;
		string bsbNumber;
		string accountName;
		string accountNumber;
		[global::Newtonsoft.Json.JsonPropertyAttribute ("financialInstitutionName")]
		public string FinancialInstitutionName {
			get => financialInstitutionName;
			set => financialInstitutionName = value;
		}
		[global::Newtonsoft.Json.JsonPropertyAttribute ("branchName")]
		public string BranchName {
			get => branchName;
			set => branchName = value;
		}
		[global::Newtonsoft.Json.JsonPropertyAttribute ("bsbNumber")]
		public string BsbNumber {
			get => bsbNumber;
			set => bsbNumber = value;
		}
		[global::Newtonsoft.Json.JsonPropertyAttribute ("accountName")]
		public string AccountName {
			get => accountName;
			set => accountName = value;
		}
		[global::Newtonsoft.Json.JsonPropertyAttribute ("accountNumber")]
		public string AccountNumber {
			get => accountNumber;
			set => accountNumber = value;
		}
		/// <summary>
		/// Compares with ordinal string ==, so a case or whitespace difference makes instances
		/// unequal, while two nulls in the same field count as equal.
		/// </summary>
		public bool Equals(global::App.Claims.BankAccountDetails y) {
			if ((object) y == null) {
				return false;
			}
			if (ReferenceEquals(this, y)) {
				return true;
			}
			if (!(FinancialInstitutionName == y.FinancialInstitutionName))
			{
				return false;
			}
			if (!(BranchName == y.BranchName))
			{
				return false;
			}
			if (!(BsbNumber == y.BsbNumber))
			{
				return false;
			}
			if (!(AccountName == y.AccountName))
			{
				return false;
			}
			return AccountNumber == y.AccountNumber;
		}
		public override bool Equals(object y) {
			if (y == null) {
				return false;
			}
			if (ReferenceEquals(this, y))
			{
				return true;
			}
			// The class is sealed, so this check only rejects objects of other types.
			if (y.GetType() != GetType()) {
				return false;
			}
			return Equals((global::App.Claims.BankAccountDetails) y);
		}
		/// <summary>
		/// The hash follows the setters, so changing a property on an instance already used as a
		/// dictionary key or set member leaves it unfindable.
		/// </summary>
		public override int GetHashCode() {
			return global::System.HashCode.Combine(FinancialInstitutionName, BranchName, BsbNumber, AccountName, AccountNumber);
		}
		/// <summary>
		/// object.Equals returns true for two nulls and false for exactly one null before calling
		/// the Equals override.
		/// </summary>
		public static bool operator== (global::App.Claims.BankAccountDetails left, global::App.Claims.BankAccountDetails right) {
			return object.Equals(left, right);
		}
		public static bool operator!= (global::App.Claims.BankAccountDetails left, global::App.Claims.BankAccountDetails right) {
			return !object.Equals(left, right);
		}
	}
}
