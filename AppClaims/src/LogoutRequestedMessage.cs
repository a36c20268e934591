/*
 * Shared message-bus message built with its sender, which is passed to PayloadHolder. It carries a
 * PnsHandle string that is fixed at construction.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed class LogoutRequestedMessage : PayloadHolder, ISharedMessage
    {
        public LogoutRequestedMessage(object sender, string pnsHandle)
            : base(sender)
        {
            this.PnsHandle = pnsHandle;
        }

        public string PnsHandle { get; }
    }
}
