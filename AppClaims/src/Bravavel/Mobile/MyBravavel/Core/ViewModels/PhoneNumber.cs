/*
 * Kinds of phone number; Any is 2, placed between Home and Work.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels
{
    public enum PhoneNumber
    {
        Mobile,
        Home,
        Any,
        Work,
    }
}
