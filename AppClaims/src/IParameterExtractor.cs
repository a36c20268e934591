using Android.Content;

namespace App.Claims
{
    /// <summary>
    /// Extracts navigation parameters from intents.
    /// </summary>
    public interface IParameterExtractor : INavigationService
    {
        /// <summary>
        /// Gets and removes the parameter.
        /// </summary>
        /// <param name="intent">The intent.</param>
        /// <returns>The parameter.</returns>
        object GetAndRemoveParameter(Intent intent);

        /// <summary>
        /// Gets and removes the parameter.
        /// </summary>
        /// <typeparam name="T">The parameter type.</typeparam>
        /// <param name="intent">The intent.</param>
        /// <returns>The parameter.</returns>
        T GetAndRemoveParameter<T>(Intent intent);
    }
}
