namespace App.Claims
{
    /// <summary>
    ///  Handles the back button.
    /// </summary>
    public interface IBackPressHandler
    {
        /// <summary>
        /// configures back button functionality
        /// </summary>
        void BackPressed();
    }
}
