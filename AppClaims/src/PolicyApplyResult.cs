/*
 * Outcomes of setting the current policy, as PolicyService.SetCurrentPolicyAsync returns them.
 */
namespace App.Claims
{
    public enum PolicyApplyResult
    {
        None,
        None2,
        Pending,
        Accepted,
        Completed2,
        Unauthorised,
        Success,
        LinkedAndSelected,
        SelectCurrent,
    }
}
