/*
 * Adds to the navigation services a way to take a parameter from an intent and remove it.
 */
namespace App.Claims
{
    public interface IParameterStore : IBackstackNavigationService, INavigationService
    {
        object GetAndRemoveParameter(Android.Content.Intent intent);
        T GetAndRemoveParameter<T>(Android.Content.Intent intent);
    }
}
