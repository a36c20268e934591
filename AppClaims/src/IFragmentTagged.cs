using Android.App;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;

namespace App.Claims
{
    /// <summary>
    /// IFragmentTagged.
    /// </summary>
    public interface IFragmentTagged
    {
        /// <summary>
        /// Gets the state of the fragment view.
        /// </summary>
        /// <value>
        /// The state of the fragment view.
        /// </value>
        ViewState FragmentViewState { get; }

        /// <summary>
        /// Gets the fragment tag.
        /// </summary>
        /// <value>
        /// The fragment tag.
        /// </value>
        string FragmentTag { get; }

        /// <summary>
        /// Gets the name of the backstack.
        /// </summary>
        /// <value>
        /// The name of the backstack.
        /// </value>
        string BackstackName { get; }

        /// <summary>
        /// Gets the fragment tag.
        /// </summary>
        /// <param name="container">The container.</param>
        string GetFragmentTag(Activity container);
    }
}
