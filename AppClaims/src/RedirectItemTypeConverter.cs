using Newtonsoft.Json.Converters;

namespace App.Claims
{
    /// <summary>
    /// Reads and writes a redirect item type by its name.
    /// </summary>
    internal sealed class RedirectItemTypeConverter : StringEnumConverter
    {
    }
}
