namespace App.Claims
{
    using System.Threading;
    using System.Threading.Tasks;
    using Autofac;

    /// <summary>
    /// App startup destination service.
    /// </summary>
    internal interface IStartupDestinationProvider
    {
        /// <summary>
        /// Gets the start up destination asynchronous.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the start up destination.</returns>
        Task<NamedValue> GetStartupDestinationAsync(CancellationToken? cancellationToken = default);
    }
}
