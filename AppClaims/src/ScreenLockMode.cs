/*
 * Screen lock states; Unlocked is zero, so an unset mode reads as Unlocked.
 */
namespace App.Claims
{
    internal enum ScreenLockMode
    {
        Unlocked,
        Locked,
        TimedOut,
        Disabled,
    }
}
