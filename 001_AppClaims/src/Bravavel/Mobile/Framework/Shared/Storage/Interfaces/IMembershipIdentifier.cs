using System;

namespace Bravavel.Mobile.Framework.Shared.Storage.Interfaces
{
    public interface IMembershipIdentifier : IEquatable<IMembershipIdentifier>
    {
        long? MembershipNumber { get; }

        int? Suffix { get; }
    }
}
