namespace App.Claims
{
    using System;
    using Refit;

    /// <summary>
    /// Member suffix request property attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class MemberSuffixAttribute : Attribute
    {
        /// <summary>
        /// Member suffix key.
        /// </summary>
        public const string MemberSuffixKey = "MemberSuffix";

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberSuffixAttribute"/> class.
        /// </summary>
        public MemberSuffixAttribute()
        {
        }
    }
}
