namespace App.Claims
{
    using System;
    using Refit;

    /// <summary>
    /// Anonymous header attribute.
    /// </summary>
    /// <seealso cref="Attribute" />
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class AnonymousHeaderAttribute : Attribute
    {
        /// <summary>
        /// X MyBravavel.
        /// </summary>
        internal const string MyBravavelHeaderName = "X-MyBravavel";

        /// <summary>
        /// Anonymous value.
        /// </summary>
        private const string AnonymousValue = "Anon";

        /// <summary>
        /// Initializes a new instance of the <see cref="AnonymousHeaderAttribute"/> class.
        /// </summary>
        public AnonymousHeaderAttribute()
        {
            this.Header = $"{MyBravavelHeaderName}: {AnonymousValue}";
        }

        public string Header { get; }
    }
}
