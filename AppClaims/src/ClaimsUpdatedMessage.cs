/*
 * An immutable shared-messenger message that carries its sender and a claim summary; Summary is
 * another name for ClaimsSummary and returns the same object.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed class ClaimsUpdatedMessage : ISharedMessage
    {
        public ClaimsUpdatedMessage(object sender, ClaimSummary claimsSummary)
        {
            this.Sender = sender;
            this.ClaimsSummary = claimsSummary;
        }

        public object Sender { get; }

        public ClaimSummary ClaimsSummary { get; }

        public ClaimSummary Summary => this.ClaimsSummary;
    }
}
