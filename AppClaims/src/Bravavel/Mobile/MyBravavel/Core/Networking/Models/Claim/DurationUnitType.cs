/*
 * Duration units numbered 0–4; Day is 0, so an unset unit reads as Day.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum DurationUnitType
    {
        Day = 0,
        Week = 1,
        Month = 2,
        Year = 3,
        Lifetime = 4
    }
}
