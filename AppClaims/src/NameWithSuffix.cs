/*
 * A mutable pair of an integer suffix and an optional name that has value equality. Two instances
 * are equal when both fields match, and the hash code is built from the same two fields so that
 * equal instances hash alike.
 */
namespace App.Claims;

using System;

public sealed class NameWithSuffix : IEquatable<NameWithSuffix>
{
    private int suffix;

    private string? name;

    /// <summary>
    /// The default name is the empty string, not null, so this instance is not equal to one built
    /// as (0, null).
    /// </summary>
    public NameWithSuffix()
        : this(0, string.Empty)
    {
    }

    public NameWithSuffix(int suffix, string? name)
    {
        this.Suffix = suffix;
        this.Name = name;
    }

    public int Suffix { get => this.suffix; set => this.suffix = value; }

    public string? Name { get => this.name; set => this.name = value; }

    public bool Equals(NameWithSuffix? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // String == compares ordinally and case-sensitively, and two null names count as equal.
        return this.Suffix == other.Suffix && this.Name == other.Name;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // The class is sealed, so this check only rejects objects of other types before the cast.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Equals((NameWithSuffix)obj);
    }

    public override int GetHashCode()
        => HashCode.Combine(this.Suffix, this.Name);
}
