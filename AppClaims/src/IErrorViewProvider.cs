/*
 * Supplies the Android view used to show an error.
 */
namespace App.Claims
{
    public interface IErrorViewProvider
    {
        Android.Views.View GetErrorView();
    }
}
