namespace App.Claims
{
    using System;

    /// <summary>
    /// Identifies a member by membership number and suffix.
    /// </summary>
    public interface IMemberIdentity : IEquatable<IMemberIdentity>
    {
        /// <summary>
        /// Gets the membership number.
        /// </summary>
        long? MembershipNumber { get; }

        /// <summary>
        /// Gets the suffix.
        /// </summary>
        int? Suffix { get; }
    }
}
