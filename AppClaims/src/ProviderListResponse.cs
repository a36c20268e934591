namespace App.Claims
{
    /// <summary>
    /// Search result holding provider records.
    /// </summary>
    internal sealed class ProviderListResponse : ListResponse<ProviderRecord>
    {
    }
}
