/*
 * Kind of limit that applies; None is the default value, zero.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ServiceLimitKind
    {
        None,
        Accident,
        Standard,
        Total,
    }
}
