/*
 * Message with no payload that carries two membership-record sequences. Both are stored as given,
 * so a deferred query runs again each time it is read.
 */
using System.Collections.Generic;

namespace App.Claims
{
    internal sealed class SequencePair : PayloadHolder
    {
        public SequencePair(IEnumerable<MembershipRecord> leftItems, IEnumerable<MembershipRecord> rightItems)
        {
            LeftItems = leftItems;
            RightItems = rightItems;
        }

        public IEnumerable<MembershipRecord> LeftItems { get; }

        public IEnumerable<MembershipRecord> RightItems { get; }
    }
}
