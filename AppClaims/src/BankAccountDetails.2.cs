using Newtonsoft.Json;

namespace App.Claims;

/// <summary>
/// Class representing Financial Institution.
/// </summary>
public sealed partial class BankAccountDetails : IEquatable<BankAccountDetails>
{
    /// <summary>
    /// Gets or sets financial institution.
    /// </summary>
    [JsonProperty("financialInstitutionName")]
    public string FinancialInstitutionName { get; set; }

    /// <summary>
    /// Gets or sets branch name.
    /// </summary>
    [JsonProperty("branchName")]
    public string BranchName { get; set; }

    /// <summary>
    /// Gets or sets BSB number.
    /// </summary>
    [JsonProperty("bsbNumber")]
    public string BsbNumber { get; set; }

    /// <summary>
    /// Gets or sets account name.
    /// </summary>
    [JsonProperty("accountName")]
    public string AccountName { get; set; }

    /// <summary>
    /// Gets or sets account number.
    /// </summary>
    [JsonProperty("accountNumber")]
    public string AccountNumber { get; set; }

    [JsonProperty("escalation")]
    public bool Escalation { get; set; }

    /// <summary>
    /// Delegates to static object.Equals, which handles nulls and then calls the overridden Equals,
    /// so two null operands compare equal.
    /// </summary>
    public static bool operator ==(BankAccountDetails left, BankAccountDetails right) => Equals(left, right);

    public static bool operator !=(BankAccountDetails left, BankAccountDetails right) => !Equals(left, right);

    /// <summary>
    /// Compares all five fields with ordinal, case-sensitive string equality. Two nulls in the same
    /// field count as equal.
    /// </summary>
    public bool Equals(BankAccountDetails other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return FinancialInstitutionName == other.FinancialInstitutionName
            && BranchName == other.BranchName
            && BsbNumber == other.BsbNumber
            && AccountName == other.AccountName
            && AccountNumber == other.AccountNumber;
    }

    public override bool Equals(object obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Exact type check, so instances of a different runtime type never compare equal.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((BankAccountDetails)obj);
    }

    /// <summary>
    /// Hashes the same five fields Equals compares, so equal instances hash alike. Mutating a field
    /// after the object is used as a dictionary key or set member changes the hash and makes it
    /// unfindable.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(FinancialInstitutionName, BranchName, BsbNumber, AccountName, AccountNumber);
}
