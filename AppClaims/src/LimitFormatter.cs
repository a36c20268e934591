/*
 * Gets a message's title and reduced-limit text from its limit description and its service limit
 * label.
 */
namespace App.Claims
{
    internal static class LimitFormatter
    {
        public static string GetMessageTitle(ServiceMessage2 message) => message.GetLimitDescription();

        public static string GetReducedLimitString(ServiceMessage2 message) => message.GetServiceLimitLabel();
    }
}
