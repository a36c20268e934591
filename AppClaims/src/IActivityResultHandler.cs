/*
 * Receives an activity's outcome as the request code, a result code and the returned intent.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Fragment.App;

namespace App.Claims
{
    public interface IActivityResultHandler
    {
        void OnActivityResult(int requestCode, Result resultCode, Intent data);
    }
}
