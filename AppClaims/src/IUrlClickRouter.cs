using System;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Manages the stack of deep links.
    /// </summary>
    internal interface IUrlClickRouter : IDisposable
    {
        /// <summary>
        /// Processes a Url click.
        /// </summary>
        /// <param name="url">The url to be clicked.</param>
        /// <param name="useDeeplink">Use deep link flag.</param>
        /// <returns>Task.</returns>
        Task ProcessUrlClickAsync(string url, bool useDeeplink = false);

        /// <summary>
        /// Registers a <see cref="IAccountActions"/>.
        /// </summary>
        /// <typeparam name="TService">The <see cref="IAccountActions"/> type.</typeparam>
        /// <param name="urlRoot">Root of the uri to register the <see cref="IAccountActions"/> against.</param>
        void RegisterUrlHandler<TService>(string urlRoot)
            where TService : IAccountActions;
    }
}
