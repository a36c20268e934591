namespace Bravavel.Mobile.MyBravavel.Services.Constants
{
    /// <summary>
    /// Unique names of queued background work.
    /// </summary>
    public static class TagTypes
    {
        public const string FCM_PUSH_TOKEN_REGISTRATION = "FCM_PUSH_TOKEN_REGISTRATION";
    }
}
