/*
 * Pairs a membership id with an int suffix as an immutable key with value equality, so two
 * instances built from the same numbers match each other in hashed collections.
 */
using System;

namespace App.Claims;

internal sealed class MembershipKey : IEquatable<MembershipKey>
{
    private readonly long _membershipId;

    private readonly int _suffix;

    public long MembershipId
    {
        get
        {
            return _membershipId;
        }
    }

    public int Suffix
    {
        get
        {
            return _suffix;
        }
    }

    public MembershipKey(long membershipId, int suffix)
    {
        _membershipId = membershipId;
        _suffix = suffix;
    }

    /// <summary>
    /// Equal only when both numbers match: (5, 1) equals (5, 1) but not (5, 2); null never equals.
    /// </summary>
    public bool Equals(MembershipKey? other)
    {
        if ((object)other == null)
        {
            return false;
        }
        if ((object)this == other)
        {
            return true;
        }
        if (MembershipId == other.MembershipId)
        {
            return Suffix == other.Suffix;
        }
        return false;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null)
        {
            return false;
        }
        if ((object)this == obj)
        {
            return true;
        }
        if (obj.GetType() != GetType())
        {
            return false;
        }
        return Equals((MembershipKey)obj);
    }

    /// <summary>
    /// Combines the same two fields Equals compares, so equal keys always hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(MembershipId, Suffix);
    }
}
