namespace App.Claims
{
    /// <summary>
    /// A source of provider search results.
    /// </summary>
    public interface IProviderNumberViewModel
    {
        Task<ProviderLookupResult> GetResultsAsync(long latestVersion, CancellationToken cancellationToken);
    }
}
