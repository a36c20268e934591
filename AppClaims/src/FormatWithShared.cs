/*
 * Formatting constants: the Australian English culture, the standard currency specifier "C", and
 * separators for codes and labels.
 */
namespace App.Claims
{
    internal static class FormatWithShared
    {
        public const string CultureName = "en-AU";
        public const string CurrencyFormat = "C";
        public const string CodeSeparator = " - ";
        public const string LabelSeparator = ": ";
        public const string ConsultationCode = "Consultation";
    }
}
