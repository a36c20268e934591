namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    /// <summary>
    /// Sent when a provider is picked from its details (the other version's provider details view
    /// model sends it with the practice name). Written from its callers.
    /// </summary>
    public sealed class ProviderSelectedMessage : ISharedMessage
    {
        public ProviderSelectedMessage(object sender, string providerName)
        {
            this.Sender = sender;
            this.ProviderName = providerName;
        }

        public object Sender { get; }

        public string ProviderName { get; }
    }
}
