/*
 * Tiers whose numbers follow declaration order, Basic 0 to BasicPlus 6.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum ProductTier
    {
        Basic,
        Gold,
        Silver,
        SilverPlus,
        Bronze,
        BronzePlus,
        BasicPlus
    }
}
