/*
 * Wraps the Java class com/tealium/library/Tealium and its nested abstract Config class, so
 * managed code can create, look up and destroy instances by string key, send tracking calls with
 * dictionaries of data, and read configuration values. Each member builds a JNI member id string,
 * converts its arguments to JNI values, invokes the Java method through the class's shared
 * JniPeerMembers table, and converts the result back, deleting any local references it created. A
 * Config comes from Config.Create, can be adjusted through its chainable setters, and is passed to
 * CreateInstance. ConfigInvoker lets an abstract Config returned from Java be wrapped as a
 * concrete managed object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Library
{
    [Register ("com/tealium/library/Tealium", DoNotGenerateAcw = true)]
    public sealed partial class Tealium : global::Java.Lang.Object
    {
        /// <summary>
        /// Peer table for the Java Tealium class; it resolves the class reference and caches every
        /// method ID looked up through the __id strings below, and it is shared by all instances.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/Tealium", typeof (Tealium));

        /// <summary>
        /// Raw JNI class handle, exposed within the assembly for code that needs the jclass
        /// directly.
        /// </summary>
        internal static IntPtr class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Hidden from the debugger and editor; the base Java.Lang.Object uses this to find the
        /// member table for the runtime type, so it must return this class's table.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        [EditorBrowsable (EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Together with ThresholdType, tells the base class which Java class and managed type the
        /// members declared here belong to, so it can choose between virtual and nonvirtual
        /// dispatch.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        [EditorBrowsable (EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Managed counterpart of ThresholdClass, read from the same peer table.
        /// </summary>
        [DebuggerBrowsable (DebuggerBrowsableState.Never)]
        [EditorBrowsable (EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java reference; transfer says whether the wrapper takes over that
        /// reference or leaves it with the caller. GetObject uses this constructor when
        /// CreateInstance or GetInstance wraps a Java result.
        /// </summary>
        internal Tealium (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Reads the account name from the Java instance on each access; nothing is cached on the
        /// managed side.
        /// </summary>
        public unsafe string AccountName {
            [Register ("getAccountName", "()Ljava/lang/String;", "")]
            get {
                const string __id = "getAccountName.()Ljava/lang/String;";
                // Virtual JNI call with no arguments, so null is passed for the argument block.
                var __result = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
                // TransferLocalRef lets GetString delete the returned local reference after
                // copying the text into a managed string.
                return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
        }

        /// <summary>
        /// Wraps the Java ConsentManager; GetObject may return an already registered managed
        /// wrapper for the same Java object.
        /// </summary>
        public unsafe ConsentManager ConsentManager {
            [Register ("getConsentManager", "()Lcom/tealium/library/ConsentManager;", "")]
            get {
                const string __id = "getConsentManager.()Lcom/tealium/library/ConsentManager;";
                var __result = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
                return global::Java.Lang.Object.GetObject<ConsentManager> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
        }

        /// <summary>
        /// Same getter pattern, returning the Java DataSources object as a managed peer.
        /// </summary>
        public unsafe DataSources DataSources {
            [Register ("getDataSources", "()Lcom/tealium/library/DataSources;", "")]
            get {
                const string __id = "getDataSources.()Lcom/tealium/library/DataSources;";
                var __result = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
                return global::Java.Lang.Object.GetObject<DataSources> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
        }

        /// <summary>
        /// Each access crosses into Java again, so repeated reads pay the JNI call cost every time.
        /// </summary>
        public unsafe string DatasourceId {
            [Register ("getDatasourceId", "()Ljava/lang/String;", "")]
            get {
                const string __id = "getDatasourceId.()Ljava/lang/String;";
                var __result = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
                return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
        }

        /// <summary>
        /// Environment name read from the Java instance.
        /// </summary>
        public unsafe string EnvironmentName {
            [Register ("getEnvironmentName", "()Ljava/lang/String;", "")]
            get {
                const string __id = "getEnvironmentName.()Ljava/lang/String;";
                var __result = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
                return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
        }

        /// <summary>
        /// Profile name read through the same virtual call and string copy as AccountName.
        /// </summary>
        public unsafe string ProfileName {
            [Register ("getProfileName", "()Ljava/lang/String;", "")]
            get {
                const string __id = "getProfileName.()Ljava/lang/String;";
                var __result = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
                return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            }
        }

        /// <summary>
        /// The V after the parameter list marks a void return, so the call goes through
        /// InvokeAbstractVoidMethod and nothing is converted back.
        /// </summary>
        [Register ("addRemoteCommand", "(Lcom/tealium/internal/tagbridge/RemoteCommand;)V", "")]
        public unsafe void AddRemoteCommand (global::Com.Tealium.Internal.Tagbridge.RemoteCommand remoteCommand)
        {
            const string __id = "addRemoteCommand.(Lcom/tealium/internal/tagbridge/RemoteCommand;)V";
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                // A null remoteCommand becomes a null Java reference (IntPtr.Zero) rather than
                // throwing here; how Java treats it is up to the Java method.
                __args [0] = new Java.Interop.JniArgumentValue (remoteCommand == null ? IntPtr.Zero : remoteCommand.Handle);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                // Keeps the managed wrapper reachable until the call finishes, so the garbage
                // collector cannot finalize it and release its Java handle while Java is still
                // using it.
                GC.KeepAlive (remoteCommand);
            }
        }

        /// <summary>
        /// Static factory: the key and config go to the Java static createInstance, and the Tealium
        /// it returns is wrapped for managed use.
        /// </summary>
        [Register ("createInstance", "(Ljava/lang/String;Lcom/tealium/library/Tealium$Config;)Lcom/tealium/library/Tealium;", "")]
        public static unsafe Tealium CreateInstance (string key, Tealium.Config config)
        {
            const string __id = "createInstance.(Ljava/lang/String;Lcom/tealium/library/Tealium$Config;)Lcom/tealium/library/Tealium;";
            // The key becomes a Java string local reference, deleted in the finally after the
            // call.
            IntPtr native_key = JNIEnv.NewString (key);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[2];
                __args [0] = new Java.Interop.JniArgumentValue (native_key);
                // The config is passed by its existing handle, so no new reference is made and
                // none is deleted; a null config passes a null Java reference.
                __args [1] = new Java.Interop.JniArgumentValue (config == null ? IntPtr.Zero : config.Handle);
                // Static call with no this object, made through StaticMethods against the class
                // reference.
                var __result = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                // The returned Tealium reference is owned by the new wrapper; a null result comes
                // back as null despite the non-nullable return type.
                return global::Java.Lang.Object.GetObject<Tealium> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            } finally {
                JNIEnv.DeleteLocalRef (native_key);
                // Both cleanups run whether the call succeeds or throws; GC.KeepAlive only has to
                // come after the call to protect the config handle used in it.
                GC.KeepAlive (config);
            }
        }

        /// <summary>
        /// Passes only the key to Java's static destroyInstance; managed wrappers obtained earlier
        /// are not touched here.
        /// </summary>
        [Register ("destroyInstance", "(Ljava/lang/String;)V", "")]
        public static unsafe void DestroyInstance (string key)
        {
            const string __id = "destroyInstance.(Ljava/lang/String;)V";
            IntPtr native_key = JNIEnv.NewString (key);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args [0] = new Java.Interop.JniArgumentValue (native_key);
                // Void static call, so there is nothing to convert back.
                _members.StaticMethods.InvokeVoidMethod (__id, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_key);
            }
        }

        /// <summary>
        /// No arguments and no result: a single void call on this instance.
        /// </summary>
        [Register ("disableConsentManager", "()V", "")]
        public unsafe void DisableConsentManager ()
        {
            const string __id = "disableConsentManager.()V";
            _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
        }

        /// <summary>
        /// Looks up an instance by key through Java's static getInstance and wraps whatever Java
        /// returns, including null.
        /// </summary>
        [Register ("getInstance", "(Ljava/lang/String;)Lcom/tealium/library/Tealium;", "")]
        public static unsafe Tealium GetInstance (string key)
        {
            const string __id = "getInstance.(Ljava/lang/String;)Lcom/tealium/library/Tealium;";
            IntPtr native_key = JNIEnv.NewString (key);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args [0] = new Java.Interop.JniArgumentValue (native_key);
                var __result = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Java.Lang.Object.GetObject<Tealium> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
            } finally {
                JNIEnv.DeleteLocalRef (native_key);
            }
        }

        /// <summary>
        /// Sends the trace id to Java's joinTrace; the string reference is freed in the finally.
        /// </summary>
        [Register ("joinTrace", "(Ljava/lang/String;)V", "")]
        public unsafe void JoinTrace (string traceId)
        {
            const string __id = "joinTrace.(Ljava/lang/String;)V";
            IntPtr native_traceId = JNIEnv.NewString (traceId);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args [0] = new Java.Interop.JniArgumentValue (native_traceId);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_traceId);
            }
        }

        /// <summary>
        /// Argument-free void call on this instance.
        /// </summary>
        [Register ("leaveTrace", "()V", "")]
        public unsafe void LeaveTrace ()
        {
            const string __id = "leaveTrace.()V";
            _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
        }

        /// <summary>
        /// Mirror of AddRemoteCommand, with the same null handling and the same KeepAlive so the
        /// wrapper outlives the call.
        /// </summary>
        [Register ("removeRemoteCommand", "(Lcom/tealium/internal/tagbridge/RemoteCommand;)V", "")]
        public unsafe void RemoveRemoteCommand (global::Com.Tealium.Internal.Tagbridge.RemoteCommand remoteCommand)
        {
            const string __id = "removeRemoteCommand.(Lcom/tealium/internal/tagbridge/RemoteCommand;)V";
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args [0] = new Java.Interop.JniArgumentValue (remoteCommand == null ? IntPtr.Zero : remoteCommand.Handle);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                GC.KeepAlive (remoteCommand);
            }
        }

        /// <summary>
        /// The track methods share one pattern: strings become Java strings, the dictionary becomes
        /// a java.util.Map local reference, and all of them are released after the void call.
        /// </summary>
        [Register ("track", "(Ljava/util/Map;)V", "")]
        public unsafe void Track (IDictionary<string, object> data)
        {
            const string __id = "track.(Ljava/util/Map;)V";
            // Converts the managed dictionary into a Java Map reference that this method owns and
            // must delete; JavaDictionary decides how each value is turned into a Java object.
            IntPtr native_data = JavaDictionary<string, object>.ToLocalJniHandle (data);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args [0] = new Java.Interop.JniArgumentValue (native_data);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                // Deletes the Map reference made above, once Java has returned.
                JNIEnv.DeleteLocalRef (native_data);
                // Needed when data is itself a Java-backed dictionary whose handle was used for
                // the call.
                GC.KeepAlive (data);
            }
        }

        /// <summary>
        /// Two arguments in signature order: the event title, then the data map.
        /// </summary>
        [Register ("trackEvent", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
        public unsafe void TrackEvent (string eventTitle, IDictionary<string, object> data)
        {
            const string __id = "trackEvent.(Ljava/lang/String;Ljava/util/Map;)V";
            IntPtr native_eventTitle = JNIEnv.NewString (eventTitle);
            // Both references are created before the try, in argument order.
            IntPtr native_data = JavaDictionary<string, object>.ToLocalJniHandle (data);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[2];
                __args [0] = new Java.Interop.JniArgumentValue (native_eventTitle);
                __args [1] = new Java.Interop.JniArgumentValue (native_data);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_eventTitle);
                JNIEnv.DeleteLocalRef (native_data);
                // Strings need no KeepAlive because their Java copies are independent local
                // references; only the dictionary may be backed by a managed peer.
                GC.KeepAlive (data);
            }
        }

        /// <summary>
        /// Three arguments: event type, event title, then the data map; swapping the two strings
        /// would still compile but send them in the wrong roles.
        /// </summary>
        [Register ("trackEventType", "(Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V", "")]
        public unsafe void TrackEventType (string eventType, string eventTitle, IDictionary<string, object> data)
        {
            const string __id = "trackEventType.(Ljava/lang/String;Ljava/lang/String;Ljava/util/Map;)V";
            IntPtr native_eventType = JNIEnv.NewString (eventType);
            IntPtr native_eventTitle = JNIEnv.NewString (eventTitle);
            IntPtr native_data = JavaDictionary<string, object>.ToLocalJniHandle (data);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[3];
                __args [0] = new Java.Interop.JniArgumentValue (native_eventType);
                __args [1] = new Java.Interop.JniArgumentValue (native_eventTitle);
                __args [2] = new Java.Interop.JniArgumentValue (native_data);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_eventType);
                JNIEnv.DeleteLocalRef (native_eventTitle);
                JNIEnv.DeleteLocalRef (native_data);
                GC.KeepAlive (data);
            }
        }

        /// <summary>
        /// Same shape as TrackEvent, with a screen title as the first argument.
        /// </summary>
        [Register ("trackView", "(Ljava/lang/String;Ljava/util/Map;)V", "")]
        public unsafe void TrackView (string screenTitle, IDictionary<string, object> data)
        {
            const string __id = "trackView.(Ljava/lang/String;Ljava/util/Map;)V";
            IntPtr native_screenTitle = JNIEnv.NewString (screenTitle);
            IntPtr native_data = JavaDictionary<string, object>.ToLocalJniHandle (data);
            try {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[2];
                __args [0] = new Java.Interop.JniArgumentValue (native_screenTitle);
                __args [1] = new Java.Interop.JniArgumentValue (native_data);
                _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_screenTitle);
                JNIEnv.DeleteLocalRef (native_data);
                GC.KeepAlive (data);
            }
        }

        [Register ("com/tealium/library/Tealium$Config", DoNotGenerateAcw = true)]
        public abstract partial class Config : global::Java.Lang.Object
        {
            /// <summary>
            /// Java constant mirrored as a C# const, so its value is fixed into any managed code
            /// that uses it instead of being read from Java.
            /// </summary>
            [Register ("DEFAULT_IS_CONSENT_MANAGER_ENABLED")]
            protected const bool DefaultIsConsentManagerEnabled = false;

            /// <summary>
            /// Another mirrored constant; it reads true, unlike DefaultIsConsentManagerEnabled.
            /// </summary>
            [Register ("DEFAULT_IS_COOKIE_MANAGER_ENABLED")]
            protected const bool DefaultIsCookieManagerEnabled = true;

            /// <summary>
            /// Also true, matching the cookie manager default.
            /// </summary>
            [Register ("DEFAULT_IS_REMOTE_COMMAND_ENABLED")]
            protected const bool DefaultIsRemoteCommandEnabled = true;

            /// <summary>
            /// Peer table for the nested Java class Tealium$Config, separate from the outer class's
            /// table; every Config member resolves its method and field IDs through it.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/Tealium$Config", typeof (Config));

            /// <summary>
            /// Cached callback delegates for isConsentManagerEnabled and enableConsentManager,
            /// built on first request by their connectors below.
            /// </summary>
            static Delegate? cb_isConsentManagerEnabled;
            static Delegate? cb_enableConsentManager_Ljava_lang_String_;

            /// <summary>
            /// Object-valued Java statics cannot be C# consts, so each read fetches the static
            /// field through JNI.
            /// </summary>
            [Register ("DEFAULT_CONSENT_MANAGER")]
            protected static ConsentManager DefaultConsentManager {
                get {
                    const string __id = "DEFAULT_CONSENT_MANAGER.Lcom/tealium/library/ConsentManager;";
                    // Reads the static field by name and type signature from the Config class.
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    // The returned reference is owned by the resulting wrapper.
                    return global::Java.Lang.Object.GetObject<ConsentManager> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Default data source id, read from the Java static field on every access.
            /// </summary>
            [Register ("DEFAULT_DATASOURCE_ID")]
            protected static string DefaultDatasourceId {
                get {
                    const string __id = "DEFAULT_DATASOURCE_ID.Ljava/lang/String;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Same static string read for the default forced log level.
            /// </summary>
            [Register ("DEFAULT_FORCE_OVERRIDE_LOGLEVEL")]
            protected static string DefaultForceOverrideLoglevel {
                get {
                    const string __id = "DEFAULT_FORCE_OVERRIDE_LOGLEVEL.Ljava/lang/String;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Default collect dispatch URL override, read from Java.
            /// </summary>
            [Register ("DEFAULT_OVERRIDE_COLLECT_DISPATCH_URL")]
            protected static string DefaultOverrideCollectDispatchUrl {
                get {
                    const string __id = "DEFAULT_OVERRIDE_COLLECT_DISPATCH_URL.Ljava/lang/String;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            [Register ("DEFAULT_OVERRIDE_PUBLISH_SETTINGS_URL")]
            protected static string DefaultOverridePublishSettingsUrl {
                get {
                    const string __id = "DEFAULT_OVERRIDE_PUBLISH_SETTINGS_URL.Ljava/lang/String;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            [Register ("DEFAULT_OVERRIDE_TAG_MANAGEMENT_URL")]
            protected static string DefaultOverrideTagManagementUrl {
                get {
                    const string __id = "DEFAULT_OVERRIDE_TAG_MANAGEMENT_URL.Ljava/lang/String;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// JNI class handle for Tealium$Config.
            /// </summary>
            internal static IntPtr class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            /// <summary>
            /// ConfigInvoker overrides this with its own table, so calls made through an invoker
            /// use that table instead.
            /// </summary>
            [DebuggerBrowsable (DebuggerBrowsableState.Never)]
            [EditorBrowsable (EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            /// <summary>
            /// Java class used as the dispatch threshold for members declared on Config.
            /// </summary>
            [DebuggerBrowsable (DebuggerBrowsableState.Never)]
            [EditorBrowsable (EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [DebuggerBrowsable (DebuggerBrowsableState.Never)]
            [EditorBrowsable (EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Protected, so only subclasses such as ConfigInvoker can wrap a Java reference;
            /// managed callers get instances from Create.
            /// </summary>
            protected Config (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// Config getters use nonvirtual calls, so they always run the Java Config
            /// implementation even when the Java object is a subclass that overrides the getter.
            /// </summary>
            public unsafe string AccountName {
                [Register ("getAccountName", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getAccountName.()Ljava/lang/String;";
                    // Nonvirtual call targeting Tealium$Config's own getAccountName.
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Android Application object held by the Java Config, wrapped as a managed
            /// Application.
            /// </summary>
            public unsafe global::Android.App.Application Application {
                [Register ("getApplication", "()Landroid/app/Application;", "")]
                get {
                    const string __id = "getApplication.()Landroid/app/Application;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return global::Java.Lang.Object.GetObject<global::Android.App.Application> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// ConsentManager from the Java Config; GetObject picks the managed wrapper.
            /// </summary>
            public unsafe ConsentManager ConsentManager {
                [Register ("getConsentManager", "()Lcom/tealium/library/ConsentManager;", "")]
                get {
                    const string __id = "getConsentManager.()Lcom/tealium/library/ConsentManager;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return global::Java.Lang.Object.GetObject<ConsentManager> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            public unsafe string DatasourceId {
                [Register ("getDatasourceId", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getDatasourceId.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Read-only here; Config has no managed setter for this value.
            /// </summary>
            public unsafe string DefaultTagManagementUrl {
                [Register ("getDefaultTagManagementUrl", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getDefaultTagManagementUrl.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// JavaList.FromJniHandle takes ownership of the returned List reference and exposes it
            /// as an IList of DispatchValidator.
            /// </summary>
            public unsafe IList<DispatchValidator> DispatchValidators {
                [Register ("getDispatchValidators", "()Ljava/util/List;", "")]
                get {
                    const string __id = "getDispatchValidators.()Ljava/util/List;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JavaList<DispatchValidator>.FromJniHandle (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            public unsafe string EnvironmentName {
                [Register ("getEnvironmentName", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getEnvironmentName.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Same list wrapping for the event listeners, typed as Java.Util.IEventListener.
            /// </summary>
            public unsafe IList<global::Java.Util.IEventListener> EventListeners {
                [Register ("getEventListeners", "()Ljava/util/List;", "")]
                get {
                    const string __id = "getEventListeners.()Ljava/util/List;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JavaList<global::Java.Util.IEventListener>.FromJniHandle (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Current forced log level string, read through a nonvirtual call.
            /// </summary>
            public unsafe string ForceOverrideLogLevel {
                [Register ("getForceOverrideLogLevel", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getForceOverrideLogLevel.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

#pragma warning disable 0169
            /// <summary>
            /// Connector for isConsentManagerEnabled, reached only by name from the Register
            /// attribute on the getter below; _JniMarshal_PP_Z is the delegate shape that takes env
            /// and this and returns a boolean.
            /// </summary>
            static Delegate GetIsConsentManagerEnabledHandler()
            {
                if (cb_isConsentManagerEnabled == null)
                    cb_isConsentManagerEnabled = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_Z)n_IsConsentManagerEnabled);
                return cb_isConsentManagerEnabled;
            }

            /// <summary>
            /// Runs when Java calls isConsentManagerEnabled on a managed subclass, dispatching to
            /// the virtual property so a managed override supplies the answer.
            /// </summary>
            static bool n_IsConsentManagerEnabled(IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Library.Tealium.Config>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                return __this.IsConsentManagerEnabled;
            }
#pragma warning restore 0169

            /// <summary>
            /// The only virtual getter on Config and the only one with a connector; every other
            /// getter here is nonvirtual and cannot be overridden in a way Java sees.
            /// </summary>
            public virtual unsafe bool IsConsentManagerEnabled
            {
                [Register("isConsentManagerEnabled", "()Z", "GetIsConsentManagerEnabledHandler")]
                get {
                    const string __id = "isConsentManagerEnabled.()Z";
                    // Virtual call so an override of isConsentManagerEnabled is honoured; a
                    // boolean result needs no reference cleanup.
                    return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                }
            }

            /// <summary>
            /// Nonvirtual boolean read; DefaultIsCookieManagerEnabled is the matching constant.
            /// </summary>
            public unsafe bool IsCookieManagerEnabled {
                [Register ("isCookieManagerEnabled", "()Z", "")]
                get {
                    const string __id = "isCookieManagerEnabled.()Z";
                    return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
                }
            }

            public unsafe bool IsRemoteCommandEnabled {
                [Register ("isRemoteCommandEnabled", "()Z", "")]
                get {
                    const string __id = "isRemoteCommandEnabled.()Z";
                    return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
                }
            }

            /// <summary>
            /// Read as a 64-bit Java long, the same type SetMinutesBetweenSessionId sends.
            /// </summary>
            public unsafe long MinutesBetweenSessionId {
                [Register ("getMinutesBetweenSessionId", "()J", "")]
                get {
                    const string __id = "getMinutesBetweenSessionId.()J";
                    return _members.InstanceMethods.InvokeNonvirtualInt64Method (__id, this, null);
                }
            }

            /// <summary>
            /// Getter paired with SetOverrideCollectDispatchUrl.
            /// </summary>
            public unsafe string OverrideCollectDispatchUrl {
                [Register ("getOverrideCollectDispatchUrl", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getOverrideCollectDispatchUrl.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            public unsafe string OverridePublishSettingsUrl {
                [Register ("getOverridePublishSettingsUrl", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getOverridePublishSettingsUrl.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Getter paired with SetOverrideS2SLegacyDispatchUrl; its name in the Register and
            /// __id strings must match the Java method exactly.
            /// </summary>
            public unsafe string OverrideS2SLegacyDispatchUrl {
                [Register ("getOverrideS2SLegacyDispatchUrl", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getOverrideS2SLegacyDispatchUrl.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            public unsafe string OverrideTagManagementUrl {
                [Register ("getOverrideTagManagementUrl", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getOverrideTagManagementUrl.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            public unsafe string ProfileName {
                [Register ("getProfileName", "()Ljava/lang/String;", "")]
                get {
                    const string __id = "getProfileName.()Ljava/lang/String;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// PublishSettings object from Java, wrapped as a managed peer.
            /// </summary>
            public unsafe global::Com.Tealium.Internal.Data.PublishSettings PublishSettings {
                [Register ("getPublishSettings", "()Lcom/tealium/internal/data/PublishSettings;", "")]
                get {
                    const string __id = "getPublishSettings.()Lcom/tealium/internal/data/PublishSettings;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.PublishSettings> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returned as a java.io.File wrapper, not as a System.IO path string.
            /// </summary>
            public unsafe global::Java.IO.File TealiumDir {
                [Register ("getTealiumDir", "()Ljava/io/File;", "")]
                get {
                    const string __id = "getTealiumDir.()Ljava/io/File;";
                    var __result = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
                    return global::Java.Lang.Object.GetObject<global::Java.IO.File> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Static factory that asks Java to build a Config from the application and three name
            /// strings; the result can be chained through the setters and passed to
            /// Tealium.CreateInstance.
            /// </summary>
            [Register ("create", "(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "")]
            public static unsafe Com.Tealium.Library.Tealium.Config Create (global::Android.App.Application application, string accountName, string profileName, string environmentName)
            {
                const string __id = "create.(Landroid/app/Application;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                // The three strings become local references before the try, in argument order.
                IntPtr native_accountName = JNIEnv.NewString (accountName);
                IntPtr native_profileName = JNIEnv.NewString (profileName);
                IntPtr native_environmentName = JNIEnv.NewString (environmentName);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[4];
                    // The Application is cast to Java.Lang.Object to reach its Handle; null passes
                    // a null Java reference.
                    __args [0] = new Java.Interop.JniArgumentValue (application == null ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
                    __args [1] = new Java.Interop.JniArgumentValue (native_accountName);
                    __args [2] = new Java.Interop.JniArgumentValue (native_profileName);
                    __args [3] = new Java.Interop.JniArgumentValue (native_environmentName);
                    // Static call on the Config class with four arguments in the signature's
                    // order.
                    var __result = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_accountName);
                    JNIEnv.DeleteLocalRef (native_profileName);
                    JNIEnv.DeleteLocalRef (native_environmentName);
                    // The three string references are freed, and the Application is kept reachable
                    // until after the call.
                    GC.KeepAlive (application);
                }
            }

            /// <summary>
            /// Connector for enableConsentManager, using the _JniMarshal_PPL_L shape: env, this and
            /// one reference in, one reference out.
            /// </summary>
            static Delegate GetEnableConsentManager_Ljava_lang_String_Handler ()
            {
                if (cb_enableConsentManager_Ljava_lang_String_ == null)
                    cb_enableConsentManager_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_EnableConsentManager_Ljava_lang_String_);
                return cb_enableConsentManager_Ljava_lang_String_;
            }

            /// <summary>
            /// Runs when Java calls enableConsentManager on a managed subclass; converts the
            /// instance id and dispatches to the virtual method.
            /// </summary>
            static IntPtr n_EnableConsentManager_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_instanceId)
            {
                Com.Tealium.Library.Tealium.Config __this = global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                string? instanceId = JNIEnv.GetString (native_instanceId, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle (__this.EnableConsentManager (instanceId!));
            }

            /// <summary>
            /// Virtual like the setters, so it can be overridden, and it returns a Config for
            /// chaining.
            /// </summary>
            [Register ("enableConsentManager", "(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;", "GetEnableConsentManager_Ljava_lang_String_Handler")]
            public virtual unsafe Com.Tealium.Library.Tealium.Config EnableConsentManager (string instanceId)
            {
                const string __id = "enableConsentManager.(Ljava/lang/String;)Lcom/tealium/library/Tealium$Config;";
                IntPtr native_instanceId = JNIEnv.NewString (instanceId);
                try {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args [0] = new Java.Interop.JniArgumentValue (native_instanceId);
                    // Virtual invocation with the instance id string as the single argument.
                    var __result = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
                    return global::Java.Lang.Object.GetObject<Com.Tealium.Library.Tealium.Config> (__result.Handle, JniHandleOwnership.TransferLocalRef)!;
                } finally {
                    JNIEnv.DeleteLocalRef (native_instanceId);
                }
            }

        }

        /// <summary>
        /// Concrete subclass of the abstract Config, used when a Java Config has to be wrapped and
        /// no more specific managed type applies; it is registered under the same Java class name.
        /// </summary>
        [Register ("com/tealium/library/Tealium$Config", DoNotGenerateAcw = true)]
        internal class ConfigInvoker : Config
        {
            /// <summary>
            /// Own peer table keyed to ConfigInvoker, so its ThresholdType is ConfigInvoker and not
            /// Config.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/Tealium$Config", typeof (ConfigInvoker));

            /// <summary>
            /// Public constructor the runtime uses to wrap an existing Java Config reference.
            /// </summary>
            public ConfigInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
            {
            }

            /// <summary>
            /// Members resolved through the invoker use ConfigInvoker's table.
            /// </summary>
            [DebuggerBrowsable (DebuggerBrowsableState.Never)]
            [EditorBrowsable (EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            /// <summary>
            /// Reports ConfigInvoker as the threshold type, which the base class compares with the
            /// runtime type when choosing dispatch.
            /// </summary>
            [DebuggerBrowsable (DebuggerBrowsableState.Never)]
            [EditorBrowsable (EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }
        }
    }
}
