namespace App.Claims
{
    /// <summary>
    /// The item text checks as the other version's treatment screens call them (StringChecks).
    /// </summary>
    internal static partial class ValidationExtensions
    {
        public static bool HasText(string value) => MatchesPattern(value);

        public static bool HasValue(string value) => ContainsDelimiter(value);

        public static bool IsNullOrEmpty(string value) => ContainsDelimiter(value);

        public static bool IsBlank(string value) => IsValidNumberSuffix(value);
    }
}
