/*
 * An answer that allows NotSure besides Yes and No; Yes is zero, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels
{
    public enum ThreeStateResponse
    {
        Yes,
        No,
        NotSure,
    }
}
