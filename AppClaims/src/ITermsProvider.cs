/*
 * Supplies terms text. Registration terms and licences are async, the rest are properties, and
 * GetTermsAndConditionsForFlow selects text by ClaimFlowType.
 */
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface ITermsProvider
    {
        Task<string> GetRegistrationTermsAndConditionsAsync();

        string OshcMedicalClaimTermsAndConditions { get; }

        string OshcClaimTermsAndConditions { get; }

        string OshcClaimImportantInformation { get; }

        string ClaimTermsAndConditions { get; }

        string DigitalCardsTermsAndConditions { get; }

        string GetTermsAndConditionsForFlow(ClaimFlowType flowType);

        Task<string> GetLicencesAsync();
    }
}
