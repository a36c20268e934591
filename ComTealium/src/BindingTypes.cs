// Binding types of the analytics SDK that the binding's own files name but do not declare:
// declared in the binding's form (JNI name, peer constructor), with the members that are called.
using System;
using Android.Runtime;

namespace Com.Tealium.Collect.Attribute
{
    [Register("com/tealium/collect/attribute/DateAttribute", DoNotGenerateAcw = true)]
    public partial class DateAttribute : Java.Lang.Object
    {
        /// <summary>
        /// Peer constructor: the runtime calls it to wrap an existing Java DateAttribute handle in
        /// a managed object, and transfer says whether the wrapper takes over the JNI reference or
        /// leaves it with the caller.
        /// </summary>
        protected DateAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/collect/attribute/FlagAttribute", DoNotGenerateAcw = true)]
    public partial class FlagAttribute : Java.Lang.Object
    {
        /// <summary>
        /// Protected, so apart from the runtime's own activation only a subclass chaining to it can
        /// call it; the wrapper it builds refers to a Java object that was created elsewhere.
        /// </summary>
        protected FlagAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/collect/attribute/MetricAttribute", DoNotGenerateAcw = true)]
    public partial class MetricAttribute : Java.Lang.Object
    {
        /// <summary>
        /// Both arguments go straight to Java.Lang.Object, which records the handle; no new Java
        /// object is created here.
        /// </summary>
        protected MetricAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/collect/attribute/PropertyAttribute", DoNotGenerateAcw = true)]
    public partial class PropertyAttribute : Java.Lang.Object
    {
        /// <summary>
        /// With DoNotGenerateAcw set, no Android callable wrapper is generated for this type, so
        /// this constructor only wraps a Java PropertyAttribute that already exists.
        /// </summary>
        protected PropertyAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Collect.Listeners
{
    [Register("com/tealium/collect/listeners/CollectUpdateListener", "", "")]
    public partial interface ICollectUpdateListener : IJavaObject { }

    [Register("com/tealium/collect/listeners/DateUpdateListener", "", "")]
    public partial interface IDateUpdateListener : IJavaObject { }

    [Register("com/tealium/collect/listeners/FlagUpdateListener", "", "")]
    public partial interface IFlagUpdateListener : IJavaObject { }

    [Register("com/tealium/collect/listeners/MetricUpdateListener", "", "")]
    public partial interface IMetricUpdateListener : IJavaObject { }

    [Register("com/tealium/collect/listeners/PropertyUpdateListener", "", "")]
    public partial interface IPropertyUpdateListener : IJavaObject { }
}

namespace Com.Tealium.Core
{
    [Register("com/tealium/core/Environment", DoNotGenerateAcw = true)]
    public sealed partial class Environment : Java.Lang.Enum
    {
        /// <summary>
        /// Environment derives from Java.Lang.Enum, so its instances wrap the Java enum's
        /// constants; the constructor is internal and the class sealed, which leaves the wrapping
        /// to the runtime and this assembly.
        /// </summary>
        internal Environment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/CollectorFactory", "", "")]
    public partial interface ICollectorFactory : IJavaObject { }

    [Register("com/tealium/core/DispatcherFactory", "", "")]
    public partial interface IDispatcherFactory : IJavaObject { }

    [Register("com/tealium/core/Logging", "", "")]
    public partial interface ILogging : IJavaObject { }

    [Register("com/tealium/core/ModuleFactory", "", "")]
    public partial interface IModuleFactory : IJavaObject { }

    [Register("com/tealium/core/LogLevel", DoNotGenerateAcw = true)]
    public sealed partial class LogLevel : Java.Lang.Enum
    {
        /// <summary>
        /// Like Environment, a sealed Java.Lang.Enum wrapper; because the constructor is internal,
        /// other assemblies cannot call it to make LogLevel wrappers of their own.
        /// </summary>
        internal LogLevel(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/ModuleManager", DoNotGenerateAcw = true)]
    public partial class ModuleManager : Java.Lang.Object
    {
        /// <summary>
        /// Register maps this type to com/tealium/core/ModuleManager, so when a Java object of that
        /// class is handed to managed code, the runtime can choose this wrapper type and build it
        /// through this constructor.
        /// </summary>
        protected ModuleManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/Session", DoNotGenerateAcw = true)]
    public partial class Session : Java.Lang.Object
    {
        /// <summary>
        /// transfer is a JniHandleOwnership value: TransferLocalRef hands a local reference over
        /// for the wrapper to manage, while DoNotTransfer leaves the caller's reference as it is.
        /// </summary>
        protected Session(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/Collector", "", "")]
    public partial interface ICollector : IJavaObject { }

    [Register("com/tealium/core/Encoder", "", "")]
    public partial interface IEncoder : IJavaObject { }

    [Register("com/tealium/core/Loader", "", "")]
    public partial interface ILoader : IJavaObject { }

    [Register("com/tealium/core/Module", "", "")]
    public partial interface IModule : IJavaObject { }

    [Register("com/tealium/core/TealiumContext", DoNotGenerateAcw = true)]
    public partial class TealiumContext : Java.Lang.Object
    {
        /// <summary>
        /// A managed subclass of TealiumContext would chain here, passing on the handle and
        /// ownership it was given, since the base class needs them to bind the Java object.
        /// </summary>
        protected TealiumContext(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Core.Consent
{
    [Register("com/tealium/core/consent/ConsentManager", DoNotGenerateAcw = true)]
    public partial class ConsentManager : Java.Lang.Object
    {
        /// <summary>
        /// One of two ConsentManager types: this one is registered under com/tealium/core/consent
        /// and the other under com/tealium/library, and those distinct JNI names let the runtime
        /// tell them apart.
        /// </summary>
        protected ConsentManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/consent/ConsentManagementPolicy", "", "")]
    public partial interface IConsentManagementPolicy : IJavaObject { }

    [Register("com/tealium/core/consent/UserConsentPreferences", DoNotGenerateAcw = true)]
    public partial class UserConsentPreferences : Java.Lang.Object
    {
        /// <summary>
        /// The wrapper built here holds a reference to the Java UserConsentPreferences object,
        /// which keeps that object alive on the Java side for as long as this peer holds it.
        /// </summary>
        protected UserConsentPreferences(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Core.Events
{
    [Register("com/tealium/core/events/TimedEvents", "", "")]
    public partial interface ITimedEvents : IJavaObject { }
}

namespace Com.Tealium.Core.Messaging
{
    [Register("com/tealium/core/messaging/Listener", "", "")]
    public partial interface IListener : IJavaObject { }

    [Register("com/tealium/core/messaging/Subscribable", "", "")]
    public partial interface ISubscribable : IJavaObject { }

    [Register("com/tealium/core/messaging/ActivityObserverListener", "", "")]
    public partial interface IActivityObserverListener : IJavaObject { }

    [Register("com/tealium/core/messaging/AfterDispatchSendCallbacks", "", "")]
    public partial interface IAfterDispatchSendCallbacks : IJavaObject { }

    [Register("com/tealium/core/messaging/RemoteCommandListener", "", "")]
    public partial interface IRemoteCommandListener : IJavaObject { }

    [Register("com/tealium/core/messaging/SessionStartedListener", "", "")]
    public partial interface ISessionStartedListener : IJavaObject { }

    [Register("com/tealium/core/messaging/UserConsentPreferencesUpdatedListener", "", "")]
    public partial interface IUserConsentPreferencesUpdatedListener : IJavaObject { }

    [Register("com/tealium/core/messaging/ValidationChangedListener", "", "")]
    public partial interface IValidationChangedListener : IJavaObject { }

    [Register("com/tealium/core/messaging/VisitorIdUpdatedListener", "", "")]
    public partial interface IVisitorIdUpdatedListener : IJavaObject { }

    [Register("com/tealium/core/messaging/DispatchSendListener", "", "")]
    public partial interface IDispatchSendListener : IJavaObject { }

    [Register("com/tealium/core/messaging/BatchDispatchSendListener", "", "")]
    public partial interface IBatchDispatchSendListener : IJavaObject { }
}

namespace Com.Tealium.Core.Network
{
    [Register("com/tealium/core/network/Connectivity", "", "")]
    public partial interface IConnectivity : IJavaObject { }

    [Register("com/tealium/core/network/NetworkClient", "", "")]
    public partial interface INetworkClient : IJavaObject { }

    [Register("com/tealium/core/network/NetworkClientListener", "", "")]
    public partial interface INetworkClientListener : IJavaObject { }
}

namespace Com.Tealium.Core.Persistence
{
    [Register("com/tealium/core/persistence/DataLayer", "", "")]
    public partial interface IDataLayer : IJavaObject { }

    [Register("com/tealium/core/persistence/Expiry", DoNotGenerateAcw = true)]
    public partial class Expiry : Java.Lang.Object
    {
        /// <summary>
        /// The handle links this wrapper to its Java Expiry, so the same Java object reaching
        /// managed code again can be looked up and given back as the existing peer rather than a
        /// fresh one.
        /// </summary>
        protected Expiry(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/persistence/Deserializer", "", "")]
    public partial interface IDeserializer : IJavaObject { }

    [Register("com/tealium/core/persistence/HashingProvider", "", "")]
    public partial interface IHashingProvider : IJavaObject { }

    [Register("com/tealium/core/persistence/KeyValueDao", "", "")]
    public partial interface IKeyValueDao : IJavaObject { }

    [Register("com/tealium/core/persistence/QueueingDao", "", "")]
    public partial interface IQueueingDao : IJavaObject { }

    [Register("com/tealium/core/persistence/Serde", "", "")]
    public partial interface ISerde : IJavaObject { }

    [Register("com/tealium/core/persistence/Serializer", "", "")]
    public partial interface ISerializer : IJavaObject { }
}

namespace Com.Tealium.Core.Settings
{
    [Register("com/tealium/core/settings/LibrarySettings", DoNotGenerateAcw = true)]
    public partial class LibrarySettings : Java.Lang.Object
    {
        /// <summary>
        /// Wraps a LibrarySettings object that comes from the Java side; the constructor only takes
        /// over the handle, and the settings values themselves stay in the Java object.
        /// </summary>
        protected LibrarySettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Core.Validation
{
    [Register("com/tealium/core/validation/DispatchValidator", "", "")]
    public partial interface IDispatchValidator : IJavaObject { }
}

namespace Com.Tealium.Dispatcher
{
    [Register("com/tealium/dispatcher/Dispatch", "", "")]
    public partial interface IDispatch : IJavaObject { }

    [Register("com/tealium/dispatcher/Dispatcher", "", "")]
    public partial interface IDispatcher : IJavaObject { }

    [Register("com/tealium/dispatcher/DispatcherListener", "", "")]
    public partial interface IDispatcherListener : IJavaObject { }
}

namespace Com.Tealium.Internal.Data
{
    [Register("com/tealium/internal/data/Dispatch", DoNotGenerateAcw = true)]
    public partial class Dispatch : Java.Lang.Object
    {
        /// <summary>
        /// This class is separate from the IDispatch interface in Com.Tealium.Dispatcher: it maps
        /// to com/tealium/internal/data/Dispatch, and the two JNI names differ only in their
        /// package.
        /// </summary>
        protected Dispatch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Internal.Listeners
{
    [Register("com/tealium/internal/listeners/MainListener", "", "")]
    public partial interface IMainListener : IJavaObject { }

    [Register("com/tealium/internal/listeners/BackgroundListener", "", "")]
    public partial interface IBackgroundListener : IJavaObject { }

    [Register("com/tealium/internal/listeners/BatteryUpdateListener", "", "")]
    public partial interface IBatteryUpdateListener : IJavaObject { }

    [Register("com/tealium/internal/listeners/CollectHttpErrorListener", "", "")]
    public partial interface ICollectHttpErrorListener : IJavaObject { }

    [Register("com/tealium/internal/listeners/CollectHttpResponseListener", "", "")]
    public partial interface ICollectHttpResponseListener : IJavaObject { }

    [Register("com/tealium/internal/listeners/DisableListener", "", "")]
    public partial interface IDisableListener : IJavaObject { }

    [Register("com/tealium/internal/listeners/DispatchPopulatedListener", "", "")]
    public partial interface IDispatchPopulatedListener : IJavaObject { }
}

namespace Com.Tealium.Internal.Tagbridge
{
    [Register("com/tealium/internal/tagbridge/RemoteCommand", DoNotGenerateAcw = true)]
    public abstract partial class RemoteCommand : Java.Lang.Object
    {
        /// <summary>
        /// Because the class is abstract, this constructor runs only while a concrete subclass is
        /// being built, and that subclass passes its own handle and ownership through.
        /// </summary>
        protected RemoteCommand(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Library
{
    [Register("com/tealium/library/ConsentManager", DoNotGenerateAcw = true)]
    public partial class ConsentManager : Java.Lang.Object
    {
        /// <summary>
        /// The com/tealium/library counterpart of the Core.Consent type; because both namespaces
        /// declare a ConsentManager, code that imports both needs full names or an alias.
        /// </summary>
        protected ConsentManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Remotecommands
{
    [Register("com/tealium/remotecommands/RemoteCommand", DoNotGenerateAcw = true)]
    public abstract partial class RemoteCommand : Java.Lang.Object
    {
        /// <summary>
        /// A second abstract RemoteCommand, registered under com/tealium/remotecommands; as with
        /// the tagbridge one, only a subclass can reach this constructor, and the two types share
        /// no base beyond Java.Lang.Object.
        /// </summary>
        protected RemoteCommand(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
