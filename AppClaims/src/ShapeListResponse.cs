namespace App.Claims
{
    /// <summary>
    /// GeoResult class to hold Geo code Search result
    /// </summary>
    internal sealed class ShapeListResponse : ListResponse<ShapeItem>
    {
    }
}
