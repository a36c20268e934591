using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// IFragmentPager.
    /// </summary>
    public interface IFragmentPager
    {
        /// <summary>
        /// Gets the page count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Builds the specified position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>Fragment.</returns>
        Fragment Build(int position);
    }
}
