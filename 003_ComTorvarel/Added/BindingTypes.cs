// Binding types of the analytics SDK that the binding's own files name but that are not in src/:
// declared in the binding's form (JNI name, peer constructor), with the members that are called.
using System;
using Android.Runtime;

namespace Com.Tealium.Core.Consent
{
    [Register("com/tealium/core/consent/ConsentManager", DoNotGenerateAcw = true)]
    public partial class ConsentManager : Java.Lang.Object
    {
        protected ConsentManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Core
{
    [Register("com/tealium/core/Environment", DoNotGenerateAcw = true)]
    public sealed partial class Environment : Java.Lang.Enum
    {
        protected Environment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/CollectorFactory", "", "Com.Tealium.Core.ICollectorFactoryInvoker")]
    public partial interface ICollectorFactory : IJavaObject
    {
    }

    [Register("com/tealium/core/DispatcherFactory", "", "Com.Tealium.Core.IDispatcherFactoryInvoker")]
    public partial interface IDispatcherFactory : IJavaObject
    {
    }

    [Register("com/tealium/core/Logging", "", "Com.Tealium.Core.ILoggingInvoker")]
    public partial interface ILogging : IJavaObject
    {
    }

    [Register("com/tealium/core/ModuleFactory", "", "Com.Tealium.Core.IModuleFactoryInvoker")]
    public partial interface IModuleFactory : IJavaObject
    {
    }

    [Register("com/tealium/core/LogLevel", DoNotGenerateAcw = true)]
    public sealed partial class LogLevel : Java.Lang.Enum
    {
        protected LogLevel(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/ModuleManager", DoNotGenerateAcw = true)]
    public partial class ModuleManager : Java.Lang.Object
    {
        protected ModuleManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/core/Session", DoNotGenerateAcw = true)]
    public partial class Session : Java.Lang.Object
    {
        protected Session(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Core.Events
{
    [Register("com/tealium/core/events/EventTrigger", "", "Com.Tealium.Core.Events.IEventTriggerInvoker")]
    public partial interface IEventTrigger : IJavaObject
    {
    }

    [Register("com/tealium/core/events/TimedEvents", "", "Com.Tealium.Core.Events.ITimedEventsInvoker")]
    public partial interface ITimedEvents : IJavaObject
    {
    }
}

namespace Com.Tealium.Core.Messaging
{
    [Register("com/tealium/core/messaging/Listener", "", "Com.Tealium.Core.Messaging.IListenerInvoker")]
    public partial interface IListener : IJavaObject
    {
    }

    [Register("com/tealium/core/messaging/Subscribable", "", "Com.Tealium.Core.Messaging.ISubscribableInvoker")]
    public partial interface ISubscribable : IJavaObject
    {
    }
}

namespace Com.Tealium.Core.Persistence
{
    [Register("com/tealium/core/persistence/DataLayer", "", "Com.Tealium.Core.Persistence.IDataLayerInvoker")]
    public partial interface IDataLayer : IJavaObject
    {
    }
}

namespace Com.Tealium.Core.Settings
{
    [Register("com/tealium/core/settings/LibrarySettings", DoNotGenerateAcw = true)]
    public partial class LibrarySettings : Java.Lang.Object
    {
        protected LibrarySettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Core.Validation
{
    [Register("com/tealium/core/validation/DispatchValidator", "", "Com.Tealium.Core.Validation.IDispatchValidatorInvoker")]
    public partial interface IDispatchValidator : IJavaObject
    {
    }
}

namespace Com.Tealium.Dispatcher
{
    [Register("com/tealium/dispatcher/Dispatch", "", "Com.Tealium.Dispatcher.IDispatchInvoker")]
    public partial interface IDispatch : IJavaObject
    {
    }
}

namespace Com.Tealium.Internal.Data
{
    [Register("com/tealium/internal/data/PublishSettings", DoNotGenerateAcw = true)]
    public partial class PublishSettings : Java.Lang.Object
    {
        protected PublishSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Internal.Tagbridge
{
    [Register("com/tealium/internal/tagbridge/RemoteCommand", DoNotGenerateAcw = true)]
    public abstract partial class RemoteCommand : Java.Lang.Object
    {
        protected RemoteCommand(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Tealium.Library
{
    [Register("com/tealium/library/ConsentManager", DoNotGenerateAcw = true)]
    public partial class ConsentManager : Java.Lang.Object
    {
        protected ConsentManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/library/DataSources", DoNotGenerateAcw = true)]
    public partial class DataSources : Java.Lang.Object
    {
        protected DataSources(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/tealium/library/DispatchValidator", DoNotGenerateAcw = true)]
    public abstract partial class DispatchValidator : Java.Lang.Object
    {
        protected DispatchValidator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Collect.Attribute
{
    [Register("com/torvarel/collect/attribute/DateAttribute", DoNotGenerateAcw = true)]
    public partial class DateAttribute : Java.Lang.Object
    {
        protected DateAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/torvarel/collect/attribute/FlagAttribute", DoNotGenerateAcw = true)]
    public partial class FlagAttribute : Java.Lang.Object
    {
        protected FlagAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/torvarel/collect/attribute/MetricAttribute", DoNotGenerateAcw = true)]
    public partial class MetricAttribute : Java.Lang.Object
    {
        protected MetricAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/torvarel/collect/attribute/PropertyAttribute", DoNotGenerateAcw = true)]
    public partial class PropertyAttribute : Java.Lang.Object
    {
        protected PropertyAttribute(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Collect.Listeners
{
    [Register("com/torvarel/collect/listeners/CollectUpdateListener", "", "Com.Torvarel.Collect.Listeners.ICollectUpdateListenerInvoker")]
    public partial interface ICollectUpdateListener : IJavaObject
    {
    }

    [Register("com/torvarel/collect/listeners/DateUpdateListener", "", "Com.Torvarel.Collect.Listeners.IDateUpdateListenerInvoker")]
    public partial interface IDateUpdateListener : IJavaObject
    {
    }

    [Register("com/torvarel/collect/listeners/FlagUpdateListener", "", "Com.Torvarel.Collect.Listeners.IFlagUpdateListenerInvoker")]
    public partial interface IFlagUpdateListener : IJavaObject
    {
    }

    [Register("com/torvarel/collect/listeners/MetricUpdateListener", "", "Com.Torvarel.Collect.Listeners.IMetricUpdateListenerInvoker")]
    public partial interface IMetricUpdateListener : IJavaObject
    {
    }

    [Register("com/torvarel/collect/listeners/PropertyUpdateListener", "", "Com.Torvarel.Collect.Listeners.IPropertyUpdateListenerInvoker")]
    public partial interface IPropertyUpdateListener : IJavaObject
    {
    }
}

namespace Com.Torvarel.Core.Consent
{
    [Register("com/torvarel/core/consent/ConsentManagementPolicy", "", "Com.Torvarel.Core.Consent.IConsentManagementPolicyInvoker")]
    public partial interface IConsentManagementPolicy : IJavaObject
    {
    }

    [Register("com/torvarel/core/consent/UserConsentPreferences", DoNotGenerateAcw = true)]
    public partial class UserConsentPreferences : Java.Lang.Object
    {
        protected UserConsentPreferences(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Core
{
    [Register("com/torvarel/core/Collector", "", "Com.Torvarel.Core.ICollectorInvoker")]
    public partial interface ICollector : IJavaObject
    {
    }

    [Register("com/torvarel/core/DispatcherFactory", "", "Com.Torvarel.Core.IDispatcherFactoryInvoker")]
    public partial interface IDispatcherFactory : IJavaObject
    {
    }

    [Register("com/torvarel/core/Encoder", "", "Com.Torvarel.Core.IEncoderInvoker")]
    public partial interface IEncoder : IJavaObject
    {
    }

    [Register("com/torvarel/core/Loader", "", "Com.Torvarel.Core.ILoaderInvoker")]
    public partial interface ILoader : IJavaObject
    {
    }

    [Register("com/torvarel/core/Logging", "", "Com.Torvarel.Core.ILoggingInvoker")]
    public partial interface ILogging : IJavaObject
    {
    }

    [Register("com/torvarel/core/Module", "", "Com.Torvarel.Core.IModuleInvoker")]
    public partial interface IModule : IJavaObject
    {
    }

    [Register("com/torvarel/core/TorvarelConfig", DoNotGenerateAcw = true)]
    public partial class TorvarelConfig : Java.Lang.Object
    {
        protected TorvarelConfig(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/torvarel/core/TorvarelContext", DoNotGenerateAcw = true)]
    public partial class TorvarelContext : Java.Lang.Object
    {
        protected TorvarelContext(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Core.Events
{
    [Register("com/torvarel/core/events/TimedEvents", "", "Com.Torvarel.Core.Events.ITimedEventsInvoker")]
    public partial interface ITimedEvents : IJavaObject
    {
    }
}

namespace Com.Torvarel.Core.Messaging
{
    [Register("com/torvarel/core/messaging/ActivityObserverListener", "", "Com.Torvarel.Core.Messaging.IActivityObserverListenerInvoker")]
    public partial interface IActivityObserverListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/AfterDispatchSendCallbacks", "", "Com.Torvarel.Core.Messaging.IAfterDispatchSendCallbacksInvoker")]
    public partial interface IAfterDispatchSendCallbacks : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/Listener", "", "Com.Torvarel.Core.Messaging.IListenerInvoker")]
    public partial interface IListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/RemoteCommandListener", "", "Com.Torvarel.Core.Messaging.IRemoteCommandListenerInvoker")]
    public partial interface IRemoteCommandListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/SessionStartedListener", "", "Com.Torvarel.Core.Messaging.ISessionStartedListenerInvoker")]
    public partial interface ISessionStartedListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/Subscribable", "", "Com.Torvarel.Core.Messaging.ISubscribableInvoker")]
    public partial interface ISubscribable : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/UserConsentPreferencesUpdatedListener", "", "Com.Torvarel.Core.Messaging.IUserConsentPreferencesUpdatedListenerInvoker")]
    public partial interface IUserConsentPreferencesUpdatedListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/ValidationChangedListener", "", "Com.Torvarel.Core.Messaging.IValidationChangedListenerInvoker")]
    public partial interface IValidationChangedListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/VisitorIdUpdatedListener", "", "Com.Torvarel.Core.Messaging.IVisitorIdUpdatedListenerInvoker")]
    public partial interface IVisitorIdUpdatedListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/DispatchSendListener", "", "Com.Torvarel.Core.Messaging.IDispatchSendListenerInvoker")]
    public partial interface IDispatchSendListener : IJavaObject
    {
    }

    [Register("com/torvarel/core/messaging/BatchDispatchSendListener", "", "Com.Torvarel.Core.Messaging.IBatchDispatchSendListenerInvoker")]
    public partial interface IBatchDispatchSendListener : IJavaObject
    {
    }
}

namespace Com.Torvarel.Core.Network
{
    [Register("com/torvarel/core/network/Connectivity", "", "Com.Torvarel.Core.Network.IConnectivityInvoker")]
    public partial interface IConnectivity : IJavaObject
    {
    }

    [Register("com/torvarel/core/network/NetworkClient", "", "Com.Torvarel.Core.Network.INetworkClientInvoker")]
    public partial interface INetworkClient : IJavaObject
    {
    }

    [Register("com/torvarel/core/network/NetworkClientListener", "", "Com.Torvarel.Core.Network.INetworkClientListenerInvoker")]
    public partial interface INetworkClientListener : IJavaObject
    {
    }
}

namespace Com.Torvarel.Core.Persistence
{
    [Register("com/torvarel/core/persistence/Expiry", DoNotGenerateAcw = true)]
    public partial class Expiry : Java.Lang.Object
    {
        protected Expiry(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/torvarel/core/persistence/DataLayer", "", "Com.Torvarel.Core.Persistence.IDataLayerInvoker")]
    public partial interface IDataLayer : IJavaObject
    {
    }

    [Register("com/torvarel/core/persistence/Deserializer", "", "Com.Torvarel.Core.Persistence.IDeserializerInvoker")]
    public partial interface IDeserializer : IJavaObject
    {
    }

    [Register("com/torvarel/core/persistence/HashingProvider", "", "Com.Torvarel.Core.Persistence.IHashingProviderInvoker")]
    public partial interface IHashingProvider : IJavaObject
    {
    }

    [Register("com/torvarel/core/persistence/KeyValueDao", "", "Com.Torvarel.Core.Persistence.IKeyValueDaoInvoker")]
    public partial interface IKeyValueDao : IJavaObject
    {
    }

    [Register("com/torvarel/core/persistence/QueueingDao", "", "Com.Torvarel.Core.Persistence.IQueueingDaoInvoker")]
    public partial interface IQueueingDao : IJavaObject
    {
    }

    [Register("com/torvarel/core/persistence/Serde", "", "Com.Torvarel.Core.Persistence.ISerdeInvoker")]
    public partial interface ISerde : IJavaObject
    {
    }

    [Register("com/torvarel/core/persistence/Serializer", "", "Com.Torvarel.Core.Persistence.ISerializerInvoker")]
    public partial interface ISerializer : IJavaObject
    {
    }
}

namespace Com.Torvarel.Core.Validation
{
    [Register("com/torvarel/core/validation/DispatchValidator", "", "Com.Torvarel.Core.Validation.IDispatchValidatorInvoker")]
    public partial interface IDispatchValidator : IJavaObject
    {
    }
}

namespace Com.Torvarel.Dispatcher
{
    [Register("com/torvarel/dispatcher/Dispatch", "", "Com.Torvarel.Dispatcher.IDispatchInvoker")]
    public partial interface IDispatch : IJavaObject
    {
    }

    [Register("com/torvarel/dispatcher/Dispatcher", "", "Com.Torvarel.Dispatcher.IDispatcherInvoker")]
    public partial interface IDispatcher : IJavaObject
    {
    }

    [Register("com/torvarel/dispatcher/DispatcherListener", "", "Com.Torvarel.Dispatcher.IDispatcherListenerInvoker")]
    public partial interface IDispatcherListener : IJavaObject
    {
    }
}

namespace Com.Torvarel.Internal.Data
{
    [Register("com/torvarel/internal/data/Dispatch", DoNotGenerateAcw = true)]
    public partial class Dispatch : Java.Lang.Object
    {
        protected Dispatch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Internal.Listeners
{
    [Register("com/torvarel/internal/listeners/MainListener", "", "Com.Torvarel.Internal.Listeners.IMainListenerInvoker")]
    public partial interface IMainListener : IJavaObject
    {
    }

    [Register("com/torvarel/internal/listeners/BackgroundListener", "", "Com.Torvarel.Internal.Listeners.IBackgroundListenerInvoker")]
    public partial interface IBackgroundListener : IJavaObject
    {
    }

    [Register("com/torvarel/internal/listeners/BatteryUpdateListener", "", "Com.Torvarel.Internal.Listeners.IBatteryUpdateListenerInvoker")]
    public partial interface IBatteryUpdateListener : IJavaObject
    {
    }

    [Register("com/torvarel/internal/listeners/CollectHttpErrorListener", "", "Com.Torvarel.Internal.Listeners.ICollectHttpErrorListenerInvoker")]
    public partial interface ICollectHttpErrorListener : IJavaObject
    {
    }

    [Register("com/torvarel/internal/listeners/CollectHttpResponseListener", "", "Com.Torvarel.Internal.Listeners.ICollectHttpResponseListenerInvoker")]
    public partial interface ICollectHttpResponseListener : IJavaObject
    {
    }

    [Register("com/torvarel/internal/listeners/DisableListener", "", "Com.Torvarel.Internal.Listeners.IDisableListenerInvoker")]
    public partial interface IDisableListener : IJavaObject
    {
    }

    [Register("com/torvarel/internal/listeners/DispatchPopulatedListener", "", "Com.Torvarel.Internal.Listeners.IDispatchPopulatedListenerInvoker")]
    public partial interface IDispatchPopulatedListener : IJavaObject
    {
    }
}

namespace Com.Torvarel.Library
{
    [Register("com/torvarel/library/Torvarel", DoNotGenerateAcw = true)]
    public partial class Torvarel : Java.Lang.Object
    {
        protected Torvarel(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Remotecommands
{
    [Register("com/torvarel/remotecommands/RemoteCommand", DoNotGenerateAcw = true)]
    public abstract partial class RemoteCommand : Java.Lang.Object
    {
        protected RemoteCommand(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
