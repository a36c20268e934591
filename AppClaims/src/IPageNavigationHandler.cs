namespace App.Claims
{
    /// <summary>
    /// Handles the next and previous buttons.
    /// </summary>
    public interface IPageNavigationHandler
    {
        /// <summary>
        /// Called when next is pressed.
        /// </summary>
        void OnNextPressed();

        /// <summary>
        /// Called when previous is pressed.
        /// </summary>
        void OnPrevPressed();
    }
}
