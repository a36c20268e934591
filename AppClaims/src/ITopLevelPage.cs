/*
 * Marker interface with no members; implementing it is the whole contract.
 */
namespace App.Claims
{
    public interface ITopLevelPage
    {
    }
}
