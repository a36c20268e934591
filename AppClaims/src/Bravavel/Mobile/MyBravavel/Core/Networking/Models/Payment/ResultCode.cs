/*
 * Result levels numbered 0–3; NotSet is 0, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    internal enum ResultCode
    {
        NotSet = 0,
        Information = 1,
        Warning = 2,
        Error = 3
    }
}
