/*
 * A shared-messenger message holding the previous and current toggled and included card feature
 * flags.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed class ChatMessage : PayloadHolder, ISharedMessage
    {
        public ChatMessage(object sender)
            : base(sender)
        {
        }

        public CardFeature PreviousToggledFeatures { get; set; }

        public CardFeature PreviousIncludedFeatures { get; set; }

        public CardFeature ToggledFeatures { get; set; }

        public CardFeature IncludedFeatures { get; set; }

        /// <summary>
        /// PreviousStatus and CurrentStatus mirror only the toggled flags; the included flags feed
        /// neither of them.
        /// </summary>
        public CardFeature PreviousStatus => this.PreviousToggledFeatures;

        public CardFeature CurrentStatus => this.ToggledFeatures;
    }
}
