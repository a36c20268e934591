using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Interface for policy linking
    /// </summary>
    public interface IPolicyLinking
    {
        /// <summary>
        /// Policy linking
        /// </summary>
        /// <param name="refreshLocations">refresh current in app locations.</param>
        Task DoPolicyLinkingAsync(bool refreshLocations = false);

        /// <summary>
        /// Executes logout for the current user
        /// </summary>        
        Task LogoutAsync();
    }
}
