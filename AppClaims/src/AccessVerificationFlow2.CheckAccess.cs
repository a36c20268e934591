/*
 * Runs an access verification in a loop until a result is accepted or abandoned. Each pass asks
 * the identity API to start a verification, then redirects to it with a session id. The status is
 * checked in a finally block, so it is read even if the redirect throws. The linked policies and
 * that status then feed the profile load, whose outcome decides whether to repeat, return null or
 * return the result.
 */
namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;

    /// <summary>
    /// Access verification logic
    /// </summary>
    public abstract partial class AccessVerificationFlow2
    {
        /// <summary>
        /// Runs the access verification until it is completed or abandoned
        /// </summary>
        /// <param name="cancellationToken">token to abort the verification</param>
        /// <returns>the verification result, or null when the verification was abandoned</returns>
        protected async Task<VerificationResult?> CheckAccessAsync(CancellationToken cancellationToken)
        {
            // Only a Retry outcome from the profile load starts another pass, which opens a fresh
            // verification.
            while (true)
            {
                // Stays null if initiation throws, so VerifyAccessAsync then receives null.
                AccessRequest? initiation = null;
                AccessVerificationStatus accessStatus;
                try
                {
                    initiation = await this.identityApi.Value.InitiateAccessVerificationAsync(
                        RedirectUri.AbsoluteUri,
                        cancellationToken);

                    string siteCode = await this.GetSessionIdAsync();
                    await this.accountService.Value.DismissWaitAsync();

                    this.LogMessage(StringTable.Text018, true);
                    await this.RedirectToAccessVerification(initiation, siteCode);
                }
                finally
                {
                    // Check the outcome of the verification, whatever happened during the redirect
                    accessStatus = await this.VerifyAccessAsync(initiation, cancellationToken);
                    // The wait indicator is dismissed here too, because the earlier dismiss is
                    // skipped when the try block fails first.
                    await this.accountService.Value.DismissWaitAsync();
                }

                VerificationResult result;
                PolicyCollection outcome;
                try
                {
                    // The finally below hides this indicator even if loading policies or the
                    // profile fails.
                    await this.accountService.Value.ShowWaitAsync();

                    var policies = await this.GetAllLinkedPoliciesAsync(true, cancellationToken);
                    result = new VerificationResult(policies, accessStatus);
                    outcome = await this.LoadProfileAsync(result);
                }
                finally
                {
                    await this.accountService.Value.DismissWaitAsync();
                }

                if (outcome == PolicyCollection.Retry)
                {
                    continue;
                }

                if (outcome == PolicyCollection.Abort)
                {
                    // Abort sends a FlaggedMessage with false and logs the cancellation before
                    // returning null.
                    this.messenger.Value.Send(new FlaggedMessage(this, false));
                    this.LogMessage(AnalyticsEvents.VerificationCancelled, false);
                    return null;
                }

                // Any outcome other than Retry or Abort accepts the result.
                return result;
            }
        }
    }
}
