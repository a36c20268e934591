namespace App.Claims
{
    /// <summary>
    /// Search result for Search auto suggest
    /// </summary>
    public sealed class AutoCompleteResponse : ListResponse<AutoCompleteSuggestion>
    {
    }
}
