/*
 * Value-type key pairing a reference code with an optional reference number. Two instances are
 * equal when the codes match ordinally and the numbers match, and a missing number equals only
 * another missing number.
 */
namespace App.Claims
{
    /// <summary>
    /// ClaimReference
    /// </summary>
    internal struct ClaimReference
    {
        /// <summary>
        /// Gets or sets the reference code.
        /// </summary>
        public string ReferenceCode { readonly get; set; }

        /// <summary>
        /// Gets or sets the reference number.
        /// </summary>
        public long? ReferenceNumber { readonly get; set; }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Equal values hash alike: a null code adds 0, and a number without a value also
            // hashes as 0.
            return (ReferenceCode?.GetHashCode() ?? 0) + ReferenceNumber.GetHashCode();
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is ClaimReference other)
            {
                if (string.Equals(other.ReferenceCode, ReferenceCode))
                {
                    long? otherNumber = other.ReferenceNumber;
                    long? number = ReferenceNumber;
                    // Example: null and 0 are not equal, because HasValue differs even though both
                    // defaults are 0.
                    return otherNumber.GetValueOrDefault() == number.GetValueOrDefault() & otherNumber.HasValue == number.HasValue;
                }

                return false;
            }

            return false;
        }
    }
}
