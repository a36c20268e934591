using Bravavel.Mobile.Framework.Connectivity.DI;
using Bravavel.Mobile.Framework.Diagnostics.DI;
using Bravavel.Mobile.Framework.Essentials.DI;
using Bravavel.Mobile.Framework.MessageBus.DI;
using Bravavel.Mobile.Framework.Storage.DI;

namespace App.Claims
{
    /// <summary>
    /// Root of the framework components.
    /// </summary>
    public interface IDiComponentRoot
    {
        /// <summary>
        /// Gets the diagnostics component.
        /// </summary>
        IDiagnosticsComponent DiagnosticsComponent { get; }

        /// <summary>
        /// Gets the diagnostics sub component.
        /// </summary>
        IDiagnosticsSubComponent DiagnosticsSubComponent { get; }

        /// <summary>
        /// Gets the essentials component.
        /// </summary>
        IEssentialsComponent EssentialsComponent { get; }

        /// <summary>
        /// Gets the essentials sub component.
        /// </summary>
        IEssentialsSubComponent EssentialsSubComponent { get; }

        /// <summary>
        /// Gets the storage component.
        /// </summary>
        IStorageComponent StorageComponent { get; }

        /// <summary>
        /// Gets the storage sub component.
        /// </summary>
        IStorageSubComponent StorageSubComponent { get; }

        /// <summary>
        /// Gets the message bus component.
        /// </summary>
        IMessageBusComponent MessageBusComponent { get; }

        /// <summary>
        /// Gets the message bus sub component.
        /// </summary>
        IMessageBusSubComponent MessageBusSubComponent { get; }

        /// <summary>
        /// Gets the connectivity component.
        /// </summary>
        IConnectivityComponent ConnectivityComponent { get; }
    }
}
