namespace App.Claims
{
    using System;
    using Refit;

    /// <summary>
    /// Member number request property attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class MemberNumberAttribute : Attribute
    {
        /// <summary>
        /// Member number key.
        /// </summary>
        public const string MemberNumberKey = "MemberNumber";

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberNumberAttribute"/> class.
        /// </summary>
        public MemberNumberAttribute()
        {
        }
    }
}
