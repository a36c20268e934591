namespace App.Claims
{
    internal static class AnalyticsServiceExtensions
    {
        public static void LogEvent(this IAnalyticsService analyticsService, string eventName, bool logTealium, bool logAppCenter)
        {
            // The running program's only sink is Tealium; there is no App Center sink to send to.
            if (logTealium)
            {
                analyticsService.LogEvent(eventName);
            }
        }
    }
}
