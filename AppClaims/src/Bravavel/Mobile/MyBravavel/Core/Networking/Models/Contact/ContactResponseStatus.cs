/*
 * Contact update results numbered 0–6; Unchanged is 0, the default value.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact
{
    public enum ContactResponseStatus
    {
        Unchanged = 0,
        Success = 1,
        Warning = 2,
        Error = 3,
        StateMismatch = 4,
        NonResidential = 5,
        Duplicate = 6
    }
}
