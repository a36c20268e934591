/*
 * Message with no payload that carries a membership number, a suffix and a primary flag.
 */
namespace App.Claims
{
    internal sealed class MembershipIdentity2 : PayloadHolder
    {
        /// <summary>
        /// A missing number or suffix on the identity becomes 0 through GetValueOrDefault.
        /// </summary>
        public MembershipIdentity2(IMemberIdentity identity, bool isPrimary)
            : this(identity.MembershipNumber.GetValueOrDefault(), identity.Suffix.GetValueOrDefault(), isPrimary)
        {
        }

        public MembershipIdentity2(long membershipNumber, int membershipSuffix, bool isPrimary)
        {
            MembershipNumber = membershipNumber;
            MembershipSuffix = membershipSuffix;
            IsPrimary = isPrimary;
        }

        public long MembershipNumber { get; }

        public int MembershipSuffix { get; }

        public bool IsPrimary { get; }
    }
}
