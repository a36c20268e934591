namespace App.Claims
{
    using System;

    /// <summary>
    /// Listener for weak events.
    /// </summary>
    internal interface IWeakEventListener
    {
        /// <summary>
        /// Gets the weak reference to the listening instance.
        /// </summary>
        WeakReference InstanceReference { get; }

        /// <summary>
        /// Receives a weak event.
        /// </summary>
        /// <param name="managerType">The event manager type.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        /// <returns><c>true</c> when the event was handled.</returns>
        bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e);
    }
}
