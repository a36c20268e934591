namespace App.Claims
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines a service for handling Url navigation.
    /// </summary>
    public interface IUrlRouter : IAccountActions
    {
        /// <summary>
        /// Processes a Url click.
        /// </summary>
        /// <param name="url">The url to be clicked.</param>
        /// <param name="parameters">Parameters to be passed to the handler appropriate for the url provided.</param>
        /// <param name="useDeeplink">Use deep link or not.</param>
        /// <returns>A task containing a value representing processing had any errors.</returns>
        Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> parameters, bool useDeeplink);
    }
}
