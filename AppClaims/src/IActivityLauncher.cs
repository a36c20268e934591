/*
 * Starts an Android activity from the intent it is given.
 */
namespace App.Claims
{
    public interface IActivityLauncher
    {
        void ShowActivity(Android.Content.Intent intent);
    }
}
