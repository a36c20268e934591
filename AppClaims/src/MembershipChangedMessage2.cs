/*
 * Shared message that carries a DigitalCard3 set at construction.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed class MembershipChangedMessage2 : ISharedMessage
    {
        public MembershipChangedMessage2(DigitalCard3 card)
        {
            this.Card = card;
        }

        public DigitalCard3 Card { get; }

        /// <summary>
        /// Another name for Card; both return the same instance.
        /// </summary>
        public DigitalCard3 Inner => this.Card;
    }
}
