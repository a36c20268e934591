/*
 * Contact type codes start at 1 and have gaps, so 0, the default, matches no name.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact
{
    public enum PersonContactType
    {
        Post = 1,
        Email = 2,
        LandlineHome = 3,
        LandlineWork = 4,
        Mobile = 5,
        Twitter = 8,
        Facebook = 9,
        Skype = 13,
        WeChat = 19
    }
}
