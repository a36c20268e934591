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
        internal LogLevel(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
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
    [Register("com/tealium/core/events/EventTrigger", "", "")]
    public partial interface IEventTrigger : IJavaObject { }

    [Register("com/tealium/core/events/TimedEvents", "", "")]
    public partial interface ITimedEvents : IJavaObject { }
}

namespace Com.Tealium.Core.Messaging
{
    [Register("com/tealium/core/messaging/Listener", "", "")]
    public partial interface IListener : IJavaObject { }

    [Register("com/tealium/core/messaging/Subscribable", "", "")]
    public partial interface ISubscribable : IJavaObject { }
}

namespace Com.Tealium.Core.Persistence
{
    [Register("com/tealium/core/persistence/DataLayer", "", "")]
    public partial interface IDataLayer : IJavaObject { }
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
    [Register("com/tealium/core/validation/DispatchValidator", "", "")]
    public partial interface IDispatchValidator : IJavaObject { }
}

namespace Com.Tealium.Dispatcher
{
    [Register("com/tealium/dispatcher/Dispatch", "", "")]
    public partial interface IDispatch : IJavaObject { }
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
    [Register("com/torvarel/collect/listeners/CollectUpdateListener", "", "")]
    public partial interface ICollectUpdateListener : IJavaObject { }

    [Register("com/torvarel/collect/listeners/DateUpdateListener", "", "")]
    public partial interface IDateUpdateListener : IJavaObject { }

    [Register("com/torvarel/collect/listeners/FlagUpdateListener", "", "")]
    public partial interface IFlagUpdateListener : IJavaObject { }

    [Register("com/torvarel/collect/listeners/MetricUpdateListener", "", "")]
    public partial interface IMetricUpdateListener : IJavaObject { }

    [Register("com/torvarel/collect/listeners/PropertyUpdateListener", "", "")]
    public partial interface IPropertyUpdateListener : IJavaObject { }
}

namespace Com.Torvarel.Core.Consent
{
    [Register("com/torvarel/core/consent/ConsentManagementPolicy", "", "")]
    public partial interface IConsentManagementPolicy : IJavaObject { }

    [Register("com/torvarel/core/consent/UserConsentPreferences", DoNotGenerateAcw = true)]
    public partial class UserConsentPreferences : Java.Lang.Object
    {
        protected UserConsentPreferences(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Com.Torvarel.Core
{
    [Register("com/torvarel/core/Collector", "", "")]
    public partial interface ICollector : IJavaObject { }

    [Register("com/torvarel/core/DispatcherFactory", "", "")]
    public partial interface IDispatcherFactory : IJavaObject { }

    [Register("com/torvarel/core/Encoder", "", "")]
    public partial interface IEncoder : IJavaObject { }

    [Register("com/torvarel/core/Loader", "", "")]
    public partial interface ILoader : IJavaObject { }

    [Register("com/torvarel/core/Logging", "", "")]
    public partial interface ILogging : IJavaObject { }

    [Register("com/torvarel/core/Module", "", "")]
    public partial interface IModule : IJavaObject { }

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
    [Register("com/torvarel/core/events/TimedEvents", "", "")]
    public partial interface ITimedEvents : IJavaObject { }
}

namespace Com.Torvarel.Core.Messaging
{
    [Register("com/torvarel/core/messaging/ActivityObserverListener", "", "")]
    public partial interface IActivityObserverListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/AfterDispatchSendCallbacks", "", "")]
    public partial interface IAfterDispatchSendCallbacks : IJavaObject { }

    [Register("com/torvarel/core/messaging/Listener", "", "")]
    public partial interface IListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/RemoteCommandListener", "", "")]
    public partial interface IRemoteCommandListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/SessionStartedListener", "", "")]
    public partial interface ISessionStartedListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/Subscribable", "", "")]
    public partial interface ISubscribable : IJavaObject { }

    [Register("com/torvarel/core/messaging/UserConsentPreferencesUpdatedListener", "", "")]
    public partial interface IUserConsentPreferencesUpdatedListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/ValidationChangedListener", "", "")]
    public partial interface IValidationChangedListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/VisitorIdUpdatedListener", "", "")]
    public partial interface IVisitorIdUpdatedListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/DispatchSendListener", "", "")]
    public partial interface IDispatchSendListener : IJavaObject { }

    [Register("com/torvarel/core/messaging/BatchDispatchSendListener", "", "")]
    public partial interface IBatchDispatchSendListener : IJavaObject { }
}

namespace Com.Torvarel.Core.Network
{
    [Register("com/torvarel/core/network/Connectivity", "", "")]
    public partial interface IConnectivity : IJavaObject { }

    [Register("com/torvarel/core/network/NetworkClient", "", "")]
    public partial interface INetworkClient : IJavaObject { }

    [Register("com/torvarel/core/network/NetworkClientListener", "", "")]
    public partial interface INetworkClientListener : IJavaObject { }
}

namespace Com.Torvarel.Core.Persistence
{
    [Register("com/torvarel/core/persistence/Expiry", DoNotGenerateAcw = true)]
    public partial class Expiry : Java.Lang.Object
    {
        protected Expiry(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("com/torvarel/core/persistence/DataLayer", "", "")]
    public partial interface IDataLayer : IJavaObject { }

    [Register("com/torvarel/core/persistence/Deserializer", "", "")]
    public partial interface IDeserializer : IJavaObject { }

    [Register("com/torvarel/core/persistence/HashingProvider", "", "")]
    public partial interface IHashingProvider : IJavaObject { }

    [Register("com/torvarel/core/persistence/KeyValueDao", "", "")]
    public partial interface IKeyValueDao : IJavaObject { }

    [Register("com/torvarel/core/persistence/QueueingDao", "", "")]
    public partial interface IQueueingDao : IJavaObject { }

    [Register("com/torvarel/core/persistence/Serde", "", "")]
    public partial interface ISerde : IJavaObject { }

    [Register("com/torvarel/core/persistence/Serializer", "", "")]
    public partial interface ISerializer : IJavaObject { }
}

namespace Com.Torvarel.Core.Validation
{
    [Register("com/torvarel/core/validation/DispatchValidator", "", "")]
    public partial interface IDispatchValidator : IJavaObject { }
}

namespace Com.Torvarel.Dispatcher
{
    [Register("com/torvarel/dispatcher/Dispatch", "", "")]
    public partial interface IDispatch : IJavaObject { }

    [Register("com/torvarel/dispatcher/Dispatcher", "", "")]
    public partial interface IDispatcher : IJavaObject { }

    [Register("com/torvarel/dispatcher/DispatcherListener", "", "")]
    public partial interface IDispatcherListener : IJavaObject { }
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
    [Register("com/torvarel/internal/listeners/MainListener", "", "")]
    public partial interface IMainListener : IJavaObject { }

    [Register("com/torvarel/internal/listeners/BackgroundListener", "", "")]
    public partial interface IBackgroundListener : IJavaObject { }

    [Register("com/torvarel/internal/listeners/BatteryUpdateListener", "", "")]
    public partial interface IBatteryUpdateListener : IJavaObject { }

    [Register("com/torvarel/internal/listeners/CollectHttpErrorListener", "", "")]
    public partial interface ICollectHttpErrorListener : IJavaObject { }

    [Register("com/torvarel/internal/listeners/CollectHttpResponseListener", "", "")]
    public partial interface ICollectHttpResponseListener : IJavaObject { }

    [Register("com/torvarel/internal/listeners/DisableListener", "", "")]
    public partial interface IDisableListener : IJavaObject { }

    [Register("com/torvarel/internal/listeners/DispatchPopulatedListener", "", "")]
    public partial interface IDispatchPopulatedListener : IJavaObject { }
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
