/*
 * Registers push handles, either as a byte array token with a tag or as a string, and can queue or
 * remove registration.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IPushNotificationRegistration
    {
        Task RegisterApnsHandleAsync(byte[] deviceToken, string tag);

        Task RegisterPnsHandleAsync(string handle);

        Task QueuePnsHandleRegistrationAsync();

        Task UnregisterPnsHandleAsync();
    }
}
