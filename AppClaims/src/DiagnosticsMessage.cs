namespace App.Claims
{
    using System;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    /// <summary>
    /// The other version's error report on the shared messenger (the running program sends an
    /// <see cref="ErrorReport"/> on its own messenger): the sender and the exception it caught.
    /// </summary>
    internal sealed class DiagnosticsMessage : ISharedMessage
    {
        public DiagnosticsMessage(object sender, Exception exception)
        {
            this.Sender = sender;
            this.Exception = exception;
        }

        public object Sender { get; }

        public Exception Exception { get; }
    }
}
