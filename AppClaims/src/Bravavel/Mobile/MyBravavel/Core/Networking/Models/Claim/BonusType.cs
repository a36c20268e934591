/*
 * Two bonus kinds; TopupBonus is 0, so it is the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum BonusType
    {
        TopupBonus = 0,
        BonusDollars = 1
    }
}
