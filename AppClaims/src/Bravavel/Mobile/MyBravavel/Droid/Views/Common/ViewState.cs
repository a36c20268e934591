/*
 * Top-level Android screen states; Onboarding is zero, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Droid.Views.Common
{
    public enum ViewState
    {
        Onboarding,
        Login,
        Main,
        ViewCover,
    }
}
