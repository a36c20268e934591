namespace App.Claims
{
    /// <summary>
    /// Markers a notification puts in the navigation parameters for the action the home screen runs.
    /// </summary>
    internal static class MyBravavelNotificationManager
    {
        public const string DigitalCardAction = "DigitalCardAction";

        public const string MessagingAction = "MessagingAction";
    }
}
