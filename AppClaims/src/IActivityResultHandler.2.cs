using Android.App;
using Android.Content;

namespace App.Claims
{
    /// <summary>
    /// Handles activity results.
    /// </summary>
    public interface IActivityResultHandler
    {
        /// <summary>
        /// Called with an activity result.
        /// </summary>
        /// <param name="requestCode">The request code.</param>
        /// <param name="resultCode">The result code.</param>
        /// <param name="data">The data.</param>
        void OnActivityResult(int requestCode, Result resultCode, Intent data);
    }
}
