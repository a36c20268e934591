namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;

    /// <summary>
    /// Interface for user session.
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Returns whether the user is logging out.
        /// </summary>
        /// <returns>The logout state.</returns>
        bool IsLoggingOut();

        /// <summary>
        /// Logs in  user asynchronous.
        /// </summary>
        /// <returns>A task representing the task.</returns>
        Task LoginAsync();

        /// <summary>
        /// Registers user asynchronous.
        /// </summary>
        /// <returns>A task representing the task.</returns>
        Task RegisterAsync();

        /// <summary>
        /// Logs out the user asynchronous.
        /// </summary>
        /// <returns>A task representing the task.</returns>
        Task LogoutAsync();

        /// <summary>
        /// Logs out the user asynchronous.
        /// </summary>
        /// <param name="forceLogoutReason">Logout after getting the message from Mobile Web API</param>
        /// <returns>A task representing the task.</returns>
        Task ForceLogoutAsync(BenefitType forceLogoutReason);

        /// <summary>
        /// Returns user session asynchronous.
        /// </summary>
        /// <param name="refreshSession">if set to <c>true</c> [refresh session].</param>
        /// <returns>A task representing the task. Task result contains the user session.</returns>
        Task<LookupResult> GetSessionAsync(bool refreshSession = false);

        /// <summary>
        /// Returns user session asynchronous.
        /// </summary>
        /// <param name="memberId">Member identifier.</param>
        /// <param name="suffix">Suffix.</param>
        /// <param name="refreshSession">if set to <c>true</c> [refresh session].</param>
        /// <returns>A task representing the task. Task result contains the user session.</returns>
        Task<LookupResult> GetSessionAsync(long memberId, int suffix, bool refreshSession = false);

        /// <summary>
        /// Updates last time web service were accessed successfully.
        /// </summary>
        /// <param name="userId">User Id.</param>
        /// <param name="timestamp">Timestamp.</param>
        /// <returns>A task representing the task.</returns>
        Task UpdateLastSuccessfulNetworkTimeAsync(Guid userId, DateTime timestamp);
    }
}
