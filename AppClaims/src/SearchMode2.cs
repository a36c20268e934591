namespace App.Claims
{
    /// <summary>
    /// Referring provider search mode: by name, by provider number, or previously used providers.
    /// </summary>
    public enum SearchMode2
    {
        Name,
        Providers,
        Default2,
    }
}
