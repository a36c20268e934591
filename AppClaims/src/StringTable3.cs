using System.Globalization;

namespace App.Claims
{
    /// <summary>
    /// Accessor of the code's hidden strings. The strings themselves are not part of this tree: each
    /// lookup returns a placeholder made from the id's digits, the same for the same id in every
    /// accessor (see ResourceStrings).
    /// </summary>
    internal static class StringTable3
    {
        public static string Get(int id) => id.ToString(CultureInfo.InvariantCulture);

        public static string GetString(int id) => Get(id);

        public static string Lookup(int id) => Get(id);
    }

    /// <summary>
    /// Accessor of the hidden resource strings: the same placeholders as <see cref="StringTable3"/>.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string GetString(int id) => StringTable3.Get(id);
    }
}
