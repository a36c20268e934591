/*
 * Message with a payload, an active flag and optional membership details.
 */
namespace App.Claims
{
    internal sealed class MembershipState : PayloadHolder
    {
        public MembershipState(object? payload, bool isActive, MembershipInfo? membership) : base(payload)
        {
            IsActive = isActive;
            Membership = membership;
        }

        public bool IsActive { get; }

        public MembershipInfo? Membership { get; }

        /// <summary>
        /// True only when the state is active and the membership has both an id and a suffix; a
        /// null membership short-circuits to false.
        /// </summary>
        public bool HasCompleteSuffix =>
            IsActive
            && Membership != null
            && Membership.MembershipId.HasValue
            && Membership.MembershipSuffix.HasValue;
    }
}
