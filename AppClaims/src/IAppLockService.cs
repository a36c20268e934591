/*
 * Controls app locking: it starts and stops the lock, reports lock state, validates a PIN, records
 * authentication and requests an immediate lock.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IAppLockService
    {
        Task<bool> IsLockedAsync();

        void Start();

        void Stop();

        Task SetUnlockedAsync();

        Task SetAuthAsync(string hcIdentityId, bool setAuthenticated);

        Task<bool> ValidatePinAsync(string pin);

        void RequestLockNow();

        void RequestLockNow(Action callback);
    }
}
