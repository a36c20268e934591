/*
 * Network errors are routed to the contact-support page.
 */
namespace App.Claims
{
    internal static class PageNames
    {
        public const string NetworkError = "contact-support";
    }
}
