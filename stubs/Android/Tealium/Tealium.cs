// Stand-in for the analytics SDK's .NET wrapper (namespaces Tealium and Tealium.Droid), with the members the app calls.
// It hands on to the binding in ComTealium (Com.Tealium.Core.*) and is compiled into that project, which
// references the stand-in. The data layer is kept in memory; each outgoing dispatch carries it and is shown to the
// configured validators before it is handed on.
using System;
using System.Collections.Generic;

namespace Tealium
{
    /// <summary>
    /// Only Prod exists here, whereas Tealium also offers development and QA environments.
    /// </summary>
    public enum Environment
    {
        Prod,
    }

    public enum Dispatchers
    {
        Collect,
    }

    public enum Collectors
    {
        AppData,
        DeviceData,
        Lifecycle,
        Connectivity,
    }

    public enum LogLevel
    {
        Verbose,
        Silent,
    }

    public enum Expiry
    {
        Untilrestart,
    }

    /// <summary>Key/value data of a dispatch; a missing key reads as null.</summary>
    public sealed class DataLayer : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public abstract class Dispatch
    {
        protected Dispatch(string eventName, IDictionary<string, object> data)
        {
            EventName = eventName;
            if (data != null)
            {
                foreach (var pair in data)
                {
                    DataLayer[pair.Key] = pair.Value;
                }
            }
        }

        public string EventName { get; }

        public DataLayer DataLayer { get; } = new DataLayer();
    }

    public class TealiumEvent : Dispatch
    {
        public TealiumEvent(string eventName, IDictionary<string, object> data = null) : base(eventName, data) { }
    }

    public class TealiumView : Dispatch
    {
        public TealiumView(string viewName, IDictionary<string, object> data = null) : base(viewName, data) { }
    }

    public interface IDispatchValidator
    {
        string Name { get; }

        bool ShouldQueue(Dispatch dispatch);
    }

    public class DelegateDispatchValidator : IDispatchValidator
    {
        public DelegateDispatchValidator(string name) { Name = name; }

        public string Name { get; }

        public Func<Dispatch, bool> ShouldQueueDispatchDelegate { get; set; }

        public bool ShouldQueue(Dispatch dispatch) => ShouldQueueDispatchDelegate?.Invoke(dispatch) ?? false;
    }

    public class TealiumConfig
    {
        public TealiumConfig(string account, string profile, Environment environment, List<Dispatchers> dispatchers, List<Collectors> collectors)
        {
            Account = account;
            Profile = profile;
            Environment = environment;
            Dispatchers = dispatchers ?? new List<Dispatchers>();
            Collectors = collectors ?? new List<Collectors>();
        }

        public string Account { get; }
        public string Profile { get; }
        public Environment Environment { get; }
        public List<Dispatchers> Dispatchers { get; }
        public List<Collectors> Collectors { get; }
        public LogLevel LogLevel { get; set; }
        public List<IDispatchValidator> DispatchValidators { get; } = new List<IDispatchValidator>();
    }

    public interface ITealium
    {
        void Track(Dispatch dispatch);

        string GetVisitorId();

        object GetFromDataLayer(string key);

        void AddToDataLayer(IDictionary<string, object> data, Expiry expiry);
    }

    public interface ITealiumInstanceFactory
    {
        ITealium CreateInstance(TealiumConfig config);
    }

    public class TealiumInstanceManager
    {
        private readonly ITealiumInstanceFactory factory;

        public TealiumInstanceManager(ITealiumInstanceFactory factory) { this.factory = factory; }

        public ITealium CreateInstance(TealiumConfig config) => factory.CreateInstance(config);
    }
}

namespace Tealium.Droid
{
    public class TealiumInstanceFactoryDroid : ITealiumInstanceFactory
    {
        private readonly Android.App.Application application;

        public TealiumInstanceFactoryDroid(Android.App.Application application) { this.application = application; }

        public ITealium CreateInstance(TealiumConfig config) => new TealiumDroid(application, config);
    }

    internal sealed class TealiumDroid : ITealium
    {
        private readonly TealiumConfig config;
        private readonly Com.Tealium.Core.Tealium tealium;
        private readonly Dictionary<string, object> dataLayer = new Dictionary<string, object>();

        public TealiumDroid(Android.App.Application application, TealiumConfig config)
        {
            this.config = config;
            // Only the account and profile are passed to the native config, and the environment is
            // fixed to Prod; the config's dispatchers and collectors are not passed on.
            var nativeConfig = new Com.Tealium.Core.TealiumConfig(application, config.Account, config.Profile, Com.Tealium.Core.Environment.Prod);
            nativeConfig.LogLevel = config.LogLevel == LogLevel.Verbose ? Com.Tealium.Core.LogLevel.Verbose : Com.Tealium.Core.LogLevel.Silent;
            tealium = new Com.Tealium.Core.Tealium(config.Account + "." + config.Profile, nativeConfig, null, null);
        }

        public void Track(Dispatch dispatch)
        {
            lock (dataLayer)
            {
                foreach (var pair in dataLayer)
                {
                    dispatch.DataLayer.TryAdd(pair.Key, pair.Value);
                }
            }
            // Each validator is asked, but its answer is ignored, so every dispatch is still
            // handed on; in Tealium, a validator that answers true queues the dispatch instead of
            // sending it.
            foreach (var validator in config.DispatchValidators)
            {
                validator.ShouldQueue(dispatch);
            }
            using var peer = new DispatchPeer(dispatch);
            tealium.Track(peer);
        }

        public string GetVisitorId() => tealium.VisitorId;

        public object GetFromDataLayer(string key)
        {
            lock (dataLayer) return dataLayer.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// The expiry is ignored and the data lives only as long as this object, whereas Tealium
        /// uses the expiry to decide how long the data is kept.
        /// </summary>
        public void AddToDataLayer(IDictionary<string, object> data, Expiry expiry)
        {
            lock (dataLayer)
            {
                foreach (var pair in data)
                {
                    dataLayer[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>The Java-side dispatch handed to the binding's track call.</summary>
        private sealed class DispatchPeer : Java.Lang.Object, Com.Tealium.Dispatcher.IDispatch
        {
            public DispatchPeer(Dispatch dispatch) { Dispatch = dispatch; }

            public Dispatch Dispatch { get; }

            /// <summary>What the recorder shows for it: its kind, name and data.</summary>
            public override string ToString() => (Dispatch is TealiumView ? "view " : "event ") + Dispatch.EventName
                + " {" + string.Join(", ", System.Linq.Enumerable.Select(Dispatch.DataLayer, p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
