/*
 * Extends DentalProcedure with a ValidationCode string and gives the pair value equality: Equals,
 * GetHashCode and both operators defer to the base comparison plus the code.
 */
using System;

namespace App.Claims;

public sealed class ProcedureItem : DentalProcedure, IEquatable<ProcedureItem>
{
    private string _validationCode;

    public string ValidationCode
    {
        get
        {
            return _validationCode;
        }
        set
        {
            _validationCode = value;
        }
    }

    public bool Equals(ProcedureItem? other)
    {
        if ((object)other == null)
        {
            return false;
        }
        if ((object)this == other)
        {
            return true;
        }
        // Both halves must hold: the base check and an ordinal match of ValidationCode, where null
        // and an empty string differ.
        return base.Equals(other) && ValidationCode == other.ValidationCode;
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
        return Equals((ProcedureItem)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(base.GetHashCode(), ValidationCode);
    }

    /// <summary>
    /// object.Equals returns true for two nulls and false when exactly one is null, otherwise it
    /// calls the Equals(object) override above.
    /// </summary>
    public static bool operator ==(ProcedureItem? left, ProcedureItem? right)
    {
        return object.Equals(left, right);
    }

    public static bool operator !=(ProcedureItem? left, ProcedureItem? right)
    {
        return !object.Equals(left, right);
    }
}
