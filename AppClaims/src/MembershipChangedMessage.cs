/*
 * Shared message-bus message that names a membership by number and suffix. It also carries a flag
 * saying whether the membership changed. All three values are fixed at construction.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed partial class MembershipChangedMessage : ISharedMessage
    {
        public MembershipChangedMessage(long membershipId, int suffix, bool isChanged)
        {
            this.MembershipId = membershipId;
            this.Suffix = suffix;
            this.IsChanged = isChanged;
        }

        public long MembershipId { get; }

        public int Suffix { get; }

        public bool IsChanged { get; }
    }
}
