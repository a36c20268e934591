/*
 * Inner limit kinds: Sub is 0, the default, and Combined is 1.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ServiceInnerLimitType
    {
        Sub = 0,
        Combined = 1,
    }
}
