namespace App.Claims
{
    /// <summary>
    /// Provides a title.
    /// </summary>
    public interface ITitleProvider
    {
        /// <summary>
        /// gets title
        /// </summary>
        string GetTitle();
    }
}
