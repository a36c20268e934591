namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// Service to check if the API and internet are available.
    /// </summary>
    internal interface IAccessVerification
    {
        /// <summary>
        /// Start a process to continuously check API access.  This won't start another process if once is active.
        /// </summary>
        /// <returns>A task to represent that this is running async.</returns>
        Task StartAccessVerificationAsync();
    }
}
