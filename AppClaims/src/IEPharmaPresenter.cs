using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// The ePharma status.
    /// </summary>
    internal enum EPharmaStatus
    {
        /// <summary>
        /// Unknown status.
        /// </summary>
        Unknown = 0,
    }

    /// <summary>
    /// Single entry point that shows the ePharma screen.
    /// </summary>
    internal interface IEPharmaPresenter
    {
        /// <summary>
        /// Presents the ePharma screen.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        Task PresentEPharmaAsync();
    }
}
