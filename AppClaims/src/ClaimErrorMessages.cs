/*
 * Maps a claim result's status to a localized error message and title from the app resources,
 * returning both through out parameters. A null result, or any status other than the three
 * duplicate cases, leaves both as empty strings.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Helper to get the error message and title for a Claim processing result.
    /// </summary>
    internal static class ClaimErrorMessages
    {
        public static void GetErrorMessages(ClaimResult claimsResult, out string errorMessage, out string title)
        {
            // Both outputs start empty so that every path, including the early return for null and
            // any unmatched status, leaves them assigned.
            errorMessage = string.Empty;
            title = string.Empty;
            if (claimsResult == null)
            {
                return;
            }

            // There is no default branch, so any other status keeps the empty strings set above.
            switch (claimsResult.ResultStatus)
            {
                case ClaimResultStatus.DuplicateForBenefitPaid:
                    {
                        errorMessage = AppResources.DuplicateForBenefitPaidErrorMessage;
                        title = AppResources.DuplicateForBenefitPaidErrorTitle;
                        break;
                    }

                case ClaimResultStatus.DuplicateForAssessmentRequired:
                    {
                        errorMessage = AppResources.DuplicateForAssessmentRequired;
                        title = AppResources.DuplicateForAssessmentRequiredTitle;
                        break;
                    }

                case ClaimResultStatus.DuplicateForReceiptRequired:
                    {
                        errorMessage = AppResources.DuplicateForRecieptRequiredErrorMessage;
                        title = AppResources.DuplicateForRecieptRequiredErrorTitle;
                        break;
                    }
            }
        }
    }
}
