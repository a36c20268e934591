namespace App.Claims
{
    /// <summary>
    /// Search result holding provider locations.
    /// </summary>
    internal sealed class ProviderLocationListResponse : ListResponse<ProviderLocation>
    {
    }
}
