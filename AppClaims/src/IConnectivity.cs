using Microsoft.Maui.Networking;

namespace App.Claims
{
    /// <summary>
    /// Interface for the network connectivity state.
    /// </summary>
    public interface IConnectivity
    {
        /// <summary>
        /// Gets the current network access.
        /// </summary>
        NetworkAccess Current { get; }
    }
}
