global using FileSizeFormatter = App.Claims.NumberFormatExtensions;

namespace App.Claims
{
    /// <summary>
    /// The other version's calls on <see cref="NumberFormatExtensions"/> (its FileSizeFormatter).
    /// </summary>
    internal static partial class NumberFormatExtensions
    {
        public static string Format(double value) => value.FormatDouble();
    }
}
