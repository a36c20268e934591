/*
 * Contact methods: Email is 0, the default, and Phone is 1.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.User
{
    internal enum ContactMethod
    {
        Email = 0,
        Phone = 1
    }
}
