namespace App.Claims
{
    /// <summary>
    /// Receives the start and end of a provider search.
    /// </summary>
    public interface ISearchStateHost
    {
        Task SearchStartedAsync();

        Task SearchEndedAsync(IProviderNumberViewModel criteria, int? count);
    }
}
