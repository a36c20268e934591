/*
 * Declares no members; implementing it is the whole contract.
 */
namespace App.Claims
{
    public interface IHomeScreenAlerts
    {
    }
}
