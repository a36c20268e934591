/*
 * Shared message-bus message carrying a RedirectSettingsPayload. The sender goes to the
 * PayloadHolder base, and the settings go to a read-only property.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed class RedirectSettingsChangedMessage : PayloadHolder, ISharedMessage
    {
        public RedirectSettingsChangedMessage(object sender, RedirectSettingsPayload settings)
            : base(sender)
        {
            this.Settings = settings;
        }

        public RedirectSettingsPayload Settings { get; }
    }
}
