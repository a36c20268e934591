/*
 * Internal marker interface that declares no members at all.
 */
namespace App.Claims
{
    internal interface IStartupTask
    {
    }
}
