/*
 * A shared message that carries PayloadHolder's data plus a Redirect flag fixed at construction.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed class FeatureToggleMessage : PayloadHolder, ISharedMessage
    {
        public FeatureToggleMessage(bool redirect)
        {
            this.Redirect = redirect;
        }

        public bool Redirect { get; }
    }
}
