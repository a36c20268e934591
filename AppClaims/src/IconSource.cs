/*
 * The single member Default is set to 1, so default(IconSource) is 0 and names no member.
 */
namespace App.Claims
{
    internal enum IconSource
    {
        Default = 1,
    }
}
