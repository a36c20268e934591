/*
 * Two outcomes numbered by order: OK is 0, Failed 1.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.PushNotifications
{
    internal enum Result
    {
        OK,
        Failed
    }
}
