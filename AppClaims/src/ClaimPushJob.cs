/*
 * An abstract base class with no members of its own.
 */
namespace App.Claims
{
    internal abstract class ClaimPushJob
    {
    }
}
