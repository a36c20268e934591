/*
 * Settings screens to show; AppSettings (0) is the only one.
 */
namespace App.Claims
{
    public enum SettingsScreen
    {
        AppSettings = 0,
    }
}
