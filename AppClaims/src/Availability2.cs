/*
 * Three availability levels: Available, Limited and Unavailable; Available is the default.
 */
namespace App.Claims
{
    public enum Availability2
    {
        Available,
        Limited,
        Unavailable,
    }
}
