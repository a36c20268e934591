namespace App.Claims
{
    internal static class RegexPatterns
    {
        /// <summary>
        /// Not anchored, so it matches inside longer text; the final character cannot be a dot.
        /// </summary>
        public const string ValidationStringRegex = @"[^@\s]+@[^@\s]+\.[^@\s]+([^@\s\.])";
    }
}
