/*
 * Message with a payload and two membership records, kept as First and Second.
 */
namespace App.Claims
{
    internal sealed class PairHolder : PayloadHolder
    {
        public PairHolder(object? payload, MembershipRecord first, MembershipRecord second) : base(payload)
        {
            First = first;
            Second = second;
        }

        public MembershipRecord First { get; }

        public MembershipRecord Second { get; }
    }
}
