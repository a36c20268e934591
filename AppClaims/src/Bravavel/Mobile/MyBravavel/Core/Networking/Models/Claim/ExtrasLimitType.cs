/*
 * Extras limit scopes numbered 0–4; Person is 0, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ExtrasLimitType
    {
        Person = 0,
        Combined = 1,
        Sublimit = 2,
        Lifetime = 3,
        Membership = 4
    }
}
