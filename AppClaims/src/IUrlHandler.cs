namespace App.Claims
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines a service for handling Url navigation.
    /// </summary>
    internal interface IUrlHandler : IAccountActions
    {
        /// <summary>
        /// Processes a Url.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="parameters">Parameters for the url.</param>
        /// <param name="useDeeplink">Use deep link or not.</param>
        /// <returns>A task containing a value representing processing had any errors.</returns>
        Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> parameters, bool useDeeplink);
    }
}
