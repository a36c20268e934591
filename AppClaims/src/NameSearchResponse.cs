namespace App.Claims
{
    /// <summary>
    /// LocalityResult class to hold Locality Search Result
    /// </summary>
    public sealed class NameSearchResponse : ListResponse<NameSearchResult>
    {
    }
}
