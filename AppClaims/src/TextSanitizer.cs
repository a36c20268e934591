/*
 * Replaces every character from a fixed separator set with an underscore.
 */
namespace App.Claims;

public static class TextSanitizer
{
    public static string NormalizeSeparators(this string value)
    {
        string result = value;
        foreach (char character in SeparatorCharacters.ToCharArray())
        {
            result = result.Replace(character, '_');
        }
        return result;
    }
    /// <summary>
    /// Loaded once during static initialization and shared by all calls.
    /// </summary>
    private static string SeparatorCharacters = StringTable3.Get(28090);
}
