namespace App.Claims
{
    /// <summary>
    /// Provides the toolbar title.
    /// </summary>
    public interface IToolbarTitleProvider
    {
        /// <summary>
        /// Gets the toolbar title.
        /// </summary>
        string ToolbarTitle { get; }
    }
}
