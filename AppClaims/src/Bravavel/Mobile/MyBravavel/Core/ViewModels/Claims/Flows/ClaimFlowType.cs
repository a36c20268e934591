/*
 * Claim flow kinds, valued 0 to 10 in declared order; RetailStandard is the default and Generic is
 * 10.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows
{
    public enum ClaimFlowType
    {
        RetailStandard,
        RetailDental,
        RetailOrthodontic,
        RetailNoReceipts,
        DomesticMedical,
        OshcMedicalProvider,
        OshcOther,
        Pharmacy,
        Offline,
        WebSso,
        Generic,
    }
}
