/*
 * Short or long vibration, as passed to IDeviceCapabilities.Vibrate.
 */
namespace App.Claims
{
    public enum VibrationType
    {
        Short = 0,
        Long = 1,
    }
}
