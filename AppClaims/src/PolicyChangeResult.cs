/*
 * Eight outcomes of a policy change; Pending is 0, so a default value reads as Pending, not
 * Unknown (5).
 */
namespace App.Claims
{
    public enum PolicyChangeResult
    {
        Pending,
        Accepted,
        SubscribeToPolicy,
        DifferentPolicy,
        Cancelled,
        Unknown,
        AwaitingResponse,
        Restricted,
    }
}
