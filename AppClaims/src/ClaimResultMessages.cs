/*
 * Turns a claim result into a localized error message and title for the three duplicate-claim
 * statuses. The caller reads both out parameters, and an empty pair means there is nothing to
 * show.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Confirmation errors.
    /// </summary>
    internal static partial class ClaimResultMessages
    {
        /// <summary>
        /// Handles the claim record result errors.
        /// </summary>
        /// <param name="confirmationResponse">Confirmation response.</param>
        /// <param name="erorrMessage">Erorr message.</param>
        /// <param name="errorMessageTitle">Error message title.</param>
        public static void HandleClaimRecordResultErrors(ClaimResult confirmationResponse, out string erorrMessage, out string errorMessageTitle)
        {
            // Both outputs start empty, so every path, including the null and unmatched cases,
            // leaves them assigned. A caller can test for an empty message to decide whether to
            // show anything.
            erorrMessage = string.Empty;
            errorMessageTitle = string.Empty;

            if (confirmationResponse == null)
            {
                return;
            }

            // Only the three duplicate statuses produce text; any other status falls through the
            // switch with both strings still empty.
            switch (confirmationResponse.ResultStatus)
            {
                case ClaimResultStatus.DuplicateForBenefitPaid:
                    erorrMessage = AppResources.DuplicateForBenefitPaidErrorMessage;
                    errorMessageTitle = AppResources.DuplicateForBenefitPaidErrorTitle;
                    break;
                case ClaimResultStatus.DuplicateForAssessmentRequired:
                    erorrMessage = AppResources.DuplicateForAssessmentRequired;
                    errorMessageTitle = AppResources.DuplicateForAssessmentRequiredTitle;
                    break;
                case ClaimResultStatus.DuplicateForReceiptRequired:
                    erorrMessage = AppResources.DuplicateForRecieptRequiredErrorMessage;
                    errorMessageTitle = AppResources.DuplicateForRecieptRequiredErrorTitle;
                    break;
            }
        }
    }
}
