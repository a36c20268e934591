using Newtonsoft.Json.Converters;

namespace App.Claims
{
    /// <summary>
    /// Reads and writes a redirect section type by its name.
    /// </summary>
    internal sealed class RedirectSectionTypeConverter : StringEnumConverter
    {
    }
}
