/*
 * Member-less base that the Android alerts plugin interface extends with view creation.
 */
namespace Bravavel.Mobile.Features.Shared.Plugin.Interfaces
{
    public interface IHomeScreenAlertsPlugin
    {
    }
}
