namespace App.Claims
{
    /// <summary>
    /// Provides the titles of the next and previous buttons.
    /// </summary>
    public interface INavigationButtonTitles
    {
        /// <summary>
        /// gets next button title
        /// </summary>
        string GetNextButtonTitle();

        /// <summary>
        /// gets previous button title
        /// </summary>
        string GetPreviousButtonTitle();
    }
}
