/*
 * Three private methods on the partial MembershipService each return the task from
 * RefreshAsync(false) directly, with no logic of their own.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed partial class MembershipService : IMembershipSession, IDisposable
    {
        private Task RefreshAsync2()
        {
            return RefreshAsync(false);
        }

        private Task ReloadAsync()
        {
            return RefreshAsync(false);
        }

        private Task SyncAsync()
        {
            return RefreshAsync(false);
        }
    }
}
