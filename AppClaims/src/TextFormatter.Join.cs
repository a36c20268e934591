namespace App.Claims
{
    using System.Linq;

    /// <summary>
    /// The name checks the other version's home screens choose the greeting's text style by.
    /// </summary>
    internal static partial class TextFormatter
    {
        /// <summary>
        /// True for a name written entirely in capitals (at least one letter, no lower-case one).
        /// </summary>
        public static bool IsAllUpper(string value) =>
            !string.IsNullOrEmpty(value) && value.Any(char.IsLetter) && !value.Any(char.IsLower);

        /// <summary>
        /// The other home screen's form of <see cref="IsAllUpper"/>: a name in capitals takes the
        /// member style.
        /// </summary>
        public static bool IsControlMemberType(string value) => IsAllUpper(value);

        /// <summary>
        /// The other version's name of <see cref="ToCamelCase"/> (CommsPreferencesViewModel.2.cs formats a topic's title with it).
        /// </summary>
        public static string Format(string value) => ToCamelCase(value);
    }
}
