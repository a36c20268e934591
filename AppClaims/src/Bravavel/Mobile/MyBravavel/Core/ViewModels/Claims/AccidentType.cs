/*
 * Categories of accident under which a claim may be made; CommonLaw is zero.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims
{
    public enum AccidentType
    {
        CommonLaw,
        PublicLiability,
        WorkCover,
        CompulsoryThirdParty,
        ProductLiability,
        MedicalNegligence,
    }
}
