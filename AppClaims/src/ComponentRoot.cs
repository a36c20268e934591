/*
 * Builds the app's dependency graph at start-up. Each framework area (essentials, storage,
 * diagnostics, message bus, connectivity) is created by its manager's Initialise, and for all but
 * connectivity a sub-component is then built from the component and handed to later managers. The
 * constructor fixes a strict order because each Initialise takes sub-components built before it;
 * the results are held in read-only fields behind getter-only properties.
 */
using Android.App;
using Bravavel.Mobile.Framework.Connectivity;
using Bravavel.Mobile.Framework.Connectivity.DI;
using Bravavel.Mobile.Framework.Diagnostics;
using Bravavel.Mobile.Framework.Diagnostics.DI;
using Bravavel.Mobile.Framework.Essentials;
using Bravavel.Mobile.Framework.Essentials.DI;
using Bravavel.Mobile.Framework.MessageBus;
using Bravavel.Mobile.Framework.MessageBus.DI;
using Bravavel.Mobile.Framework.Storage;
using Bravavel.Mobile.Framework.Storage.DI;

namespace App.Claims
{
    /// <summary>
    /// Implements IDiComponentRoot by exposing each component and sub-component as a property.
    /// </summary>
    public class ComponentRoot : IDiComponentRoot
    {
        private readonly IDiagnosticsComponent diagnosticsComponent;
        private readonly IDiagnosticsSubComponent diagnosticsSubComponent;
        private readonly IEssentialsComponent essentialsComponent;
        private readonly IEssentialsSubComponent essentialsSubComponent;
        private readonly IStorageComponent storageComponent;
        private readonly IStorageSubComponent storageSubComponent;
        private readonly IMessageBusComponent messageBusComponent;
        private readonly IMessageBusSubComponent messageBusSubComponent;
        private readonly IConnectivityComponent connectivityComponent;
        /// <summary>
        /// The properties only expose fields set once in the constructor; none can be replaced
        /// afterwards.
        /// </summary>
        public IDiagnosticsComponent DiagnosticsComponent
        {
            get
            {
                return this.diagnosticsComponent;
            }
        }
        public IDiagnosticsSubComponent DiagnosticsSubComponent
        {
            get
            {
                return this.diagnosticsSubComponent;
            }
        }
        public IEssentialsComponent EssentialsComponent
        {
            get
            {
                return this.essentialsComponent;
            }
        }
        public IEssentialsSubComponent EssentialsSubComponent
        {
            get
            {
                return this.essentialsSubComponent;
            }
        }
        public IStorageComponent StorageComponent
        {
            get
            {
                return this.storageComponent;
            }
        }
        public IStorageSubComponent StorageSubComponent
        {
            get
            {
                return this.storageSubComponent;
            }
        }
        public IMessageBusComponent MessageBusComponent
        {
            get
            {
                return this.messageBusComponent;
            }
        }
        public IMessageBusSubComponent MessageBusSubComponent
        {
            get
            {
                return this.messageBusSubComponent;
            }
        }
        public IConnectivityComponent ConnectivityComponent
        {
            get
            {
                return this.connectivityComponent;
            }
        }
        /// <summary>
        /// Order matters: essentials has no dependencies and feeds storage, diagnostics and
        /// connectivity; storage must exist before diagnostics, and diagnostics before the message
        /// bus. Moving a step earlier would pass a still-null sub-component.
        /// </summary>
        public ComponentRoot(Application application)
        {
            EssentialsManager essentialsManager = new EssentialsManager();
            essentialsComponent = essentialsManager.Initialise(application);
            // Sub-components come from each component's builder and are what the next managers
            // receive.
            essentialsSubComponent = EssentialsComponent.EssentialsSubComponent().Build();
            StorageManager storageManager = new StorageManager();
            storageComponent = storageManager.Initialise(EssentialsSubComponent);
            storageSubComponent = StorageComponent.StorageSubComponent().Build();
            DiagnosticsManager diagnosticsManager = new DiagnosticsManager();
            // Diagnostics needs both the essentials and the storage sub-components.
            diagnosticsComponent = diagnosticsManager.Initialise(EssentialsSubComponent, StorageSubComponent);
            diagnosticsSubComponent = DiagnosticsComponent.DiagnosticsSubComponent().Build();
            MessageBusManager messageBusManager = new MessageBusManager();
            // The message bus depends only on diagnostics.
            messageBusComponent = messageBusManager.Initialise(DiagnosticsSubComponent);
            messageBusSubComponent = MessageBusComponent.MessageBusSubComponent().Build();
            ConnectivityManager connectivityManager = new ConnectivityManager();
            // Connectivity is initialised last, and no sub-component is built for it.
            connectivityComponent = connectivityManager.Initialise(EssentialsSubComponent);
        }
    }
}
