/*
 * An immutable shared-messenger message that carries its sender and a policy before and after a
 * change, all set once in the constructor.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed partial class ChatReadyMessage : ISharedMessage
    {
        public ChatReadyMessage(object sender, Policy2 oldPolicy, Policy2 changedPolicy)
        {
            this.Sender = sender;
            this.OldPolicy = oldPolicy;
            this.ChangedPolicy = changedPolicy;
        }

        public object Sender { get; }

        public Policy2 OldPolicy { get; }

        public Policy2 ChangedPolicy { get; }
    }
}
