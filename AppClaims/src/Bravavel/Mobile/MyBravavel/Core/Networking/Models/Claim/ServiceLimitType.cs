/*
 * Service limit scopes numbered 0–2; Person is 0, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ServiceLimitType
    {
        Person = 0,
        Membership = 1,
        Transition = 2
    }
    }
