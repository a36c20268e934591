/*
 * Empty marker message for the shared message bus; its type alone carries the signal.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed class PaymentUpdatedMessage : ISharedMessage
    {
    }
}
