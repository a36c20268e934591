/*
 * Declares no members; only its type can be checked or injected.
 */
namespace App.Claims
{
    public interface IUpdateChecker
    {
    }
}
