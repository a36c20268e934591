/*
 * Contract for checking push registration and for queuing a Pns handle registration.
 */
namespace App.Claims
{
    using System.Threading.Tasks;

    internal interface PushRegistrationService
    {
        Task CheckPushRegistrationAsync();

        Task QueuePnsHandleRegistrationAsync();
    }
}
