/*
 * Supplies the current IMemberIdentity through one awaitable call, visible only inside this
 * assembly.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    internal interface ICurrentUserProvider
    {
        Task<IMemberIdentity> GetCurrentAsync();
    }
}
