/*
 * Wraps a "value" array of objects, each holding one Shape string.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class GeometryShape
    {
        public string Shape { get; set; }
    }

    internal sealed class GeometryShapeResponse : CollectionResponse<GeometryShape>
    {
    }
}
