namespace App.Claims
{
    /// <summary>
    /// Search result holding localities.
    /// </summary>
    internal sealed class LocalityListResponse : ListResponse<Locality>
    {
    }
}
