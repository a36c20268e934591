/*
 * Fixed English text for an invalid session, not looked up as a localized resource.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Handlers
{
    internal static class StringResourcesInterop
    {
        public const string InvalidSessionText = "The session is no longer valid.";
    }
}
