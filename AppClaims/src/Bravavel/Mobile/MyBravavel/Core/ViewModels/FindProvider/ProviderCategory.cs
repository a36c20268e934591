/*
 * Broad provider groups; NotDecided is zero, so it is what an unset value holds.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider
{
    public enum ProviderCategory
    {
        NotDecided,
        Doctor,
        Hospital,
        MedicalProvider,
        ExtraProvider,
        HealthShare,
    }
}
