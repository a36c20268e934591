/*
 * Device operating systems; Unknown is zero, so an unset value reads as Unknown.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities
{
    public enum Platform
    {
        Unknown,
        IOS,
        Android,
    }
}
