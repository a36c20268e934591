namespace App.Claims
{
    using System.Threading.Tasks;
    using Autofac;

    /// <summary>
    /// Service that can change the environment of the apis used by the application.
    /// </summary>
    internal interface IVersionChecker : IStartable
    {
        /// <summary>
        /// Checks if environment was updated.
        /// </summary>
        /// <param name="environmentUpdatedPreference">Last stored pereference value for environment.</param>
        /// <returns>False otherwise True.</returns>
        Task<bool> CheckVersionAsync(bool environmentUpdatedPreference = false);
    }
}
