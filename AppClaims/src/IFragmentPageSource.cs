using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// IFragmentPageSource.
    /// </summary>
    public interface IFragmentPageSource
    {
        /// <summary>
        /// Gets the page count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Viewmodels for page.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>MessengerViewModel.</returns>
        MessengerViewModel ViewModelForPage(int position);

        /// <summary>
        /// Builds the specified position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>Fragment.</returns>
        Fragment Build(int position);
    }
}
