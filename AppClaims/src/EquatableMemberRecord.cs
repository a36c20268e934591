namespace App.Claims;

using System;

/// <summary>
/// Member record compared by value.
/// </summary>
public sealed class EquatableMemberRecord : ProductOption, IEquatable<EquatableMemberRecord?>
{
    /// <summary>
    /// Compares two records for equality.
    /// </summary>
    /// <param name="left">Left record.</param>
    /// <param name="right">Right record.</param>
    /// <returns>True when both are equal.</returns>
    public static bool operator ==(EquatableMemberRecord? left, EquatableMemberRecord? right)
    {
        // Null equals null, and null never equals an instance. Equals is not called on a null left
        // side.
        if (left is null)
            return right is null;

        return left.Equals(right);
    }

    /// <summary>
    /// Compares two records for inequality.
    /// </summary>
    /// <param name="left">Left record.</param>
    /// <param name="right">Right record.</param>
    /// <returns>True when both differ.</returns>
    public static bool operator !=(EquatableMemberRecord? left, EquatableMemberRecord? right)
    {
        // Mirrors the == operator, so that != is always its exact negation, null cases included.
        if (left is null)
            return right is not null;

        return !left.Equals(right);
    }

    /// <inheritdoc/>
    public bool Equals(EquatableMemberRecord? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(this, other))
            return true;

        return Equals(this, other);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        // Null returns false, and only exactly this runtime type is compared further.
        if (obj == null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != this.GetType())
            return false;

        return this.Equals((EquatableMemberRecord)obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return GetHashCode(this);
    }
}
