/*
 * A message-bus message carrying the removed home-screen item and its sender, both fixed at
 * construction.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed class AlertRemovedMessage : ISharedMessage
    {
        public AlertRemovedMessage(object sender, HomeScreenItem homeScreenItem)
        {
            this.Sender = sender;
            this.HomeScreenItem = homeScreenItem;
        }

        public object Sender { get; }

        public HomeScreenItem HomeScreenItem { get; }

        /// <summary>
        /// Lower-case alias that returns the same HomeScreenItem value.
        /// </summary>
        public HomeScreenItem homeScreenItemViewModel => this.HomeScreenItem;
    }
}
