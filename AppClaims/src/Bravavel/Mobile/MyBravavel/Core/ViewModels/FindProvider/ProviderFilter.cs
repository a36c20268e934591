/*
 * Filters for which providers a search lists; AllProviders is zero.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider
{
    public enum ProviderFilter
    {
        AllProviders,
        MembersFirst,
        MembersFirstPlatinum,
        MembersFirstUltimate,
    }
}
