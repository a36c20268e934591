/*
 * EPharma state, with Unspecified (0) as its only and default value.
 */
namespace App.Claims
{
    public enum EPharmaState
    {
        Unspecified = 0,
    }
}
