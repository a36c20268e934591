/*
 * Two states where Disabled is 0, so an unset ResultFlag reads as Disabled.
 */
namespace App.Claims
{
    internal enum ResultFlag
    {
        Disabled,
        Enabled,
    }
}
