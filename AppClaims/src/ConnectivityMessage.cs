namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    /// <summary>
    /// The other version's connectivity notice on the shared messenger (NetworkAwareViewModel
    /// listens for it); ForceShow asks for the no-connection message at once.
    /// </summary>
    public sealed class ConnectivityMessage : ISharedMessage
    {
        public bool ForceShow { get; set; }
    }
}
