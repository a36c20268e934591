namespace App.Claims
{
    /// <summary>
    /// Screen model of the notification settings; it holds no state of its own.
    /// </summary>
    public sealed class NotificationSettingsViewModel : ViewModelBase
    {
    }
}
