/*
 * Internal contract with a single awaitable RefreshDateAsync that takes no inputs.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    internal interface IDateRefresher
    {
        Task RefreshDateAsync();
    }
}
