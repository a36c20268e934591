/*
 * Clock format; Short and Long alias the 24-hour and 12-hour values.
 */
namespace App.Claims
{
    public enum TimeFormat
    {
        TwentyFourHour = 0,
        TwelveHour = 1,
        Short = TwentyFourHour,
        Long = TwelveHour,
    }
}
