/*
 * Token states numbered 0–3; Active is 0, so an unset value reads as Active.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.User
{
    internal enum TokenStatus
    {
        Active = 0,
        Closed = 1,
        Expired = 2,
        Inactive = 3
    }
}
