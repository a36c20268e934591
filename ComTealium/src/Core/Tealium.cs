/*
 * Exposes a Java class and its Kotlin companion object to C# through JNI. Each member packs its
 * arguments into JNI values and calls the Java method named by a name-plus-signature string
 * through the shared static _members table. It then wraps the returned reference as a managed
 * object. Instances come either from the public constructor, which builds a new Java object, or
 * from the Companion's Create and Get methods, reached through CompanionInstance. Strings, arrays
 * and maps passed in become JNI local references that each method deletes in a finally block, and
 * managed wrappers passed in are kept alive until the call returns. The object-valued properties
 * call their Java getter on every read rather than caching anything on the managed side.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Com.Tealium.Core.Events;
using Java.Interop;
using Map = System.Collections.Generic.IDictionary<string, Java.Lang.Object>;

namespace Com.Tealium.Core;

/// <summary>
/// Binds this managed type to the named Java class; DoNotGenerateAcw means no Java callable wrapper
/// is produced for it, because the Java class already exists.
/// </summary>
[global::Android.Runtime.Register ("com/tealium/core/Tealium", DoNotGenerateAcw=true)]
public sealed class Tealium : global::Java.Lang.Object, ITimedEvents {
    
    /// <summary>
    /// Reads the Java static field named Companion on every access and wraps what it holds; the
    /// descriptor string must match the Java field's name and type exactly or the lookup fails at
    /// run time. TransferLocalRef lets GetObject take over the local reference the field read
    /// returns.
    /// </summary>
    [global::Android.Runtime.Register("Companion")]
    public static global::Com.Tealium.Core.Tealium.Companion CompanionInstance {
        get {
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Tealium.Companion> (_members.StaticFields.GetObjectValue ("Companion.Lcom/tealium/core/Tealium$Companion;").Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Hands the base Java.Lang.Object the shared per-class member table, so inherited members
    /// resolve calls against this Java class.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    
    public override global::Java.Interop.JniPeerMembers JniPeerMembers {
        get {
            return _members;
        }
    }
    
    /// <summary>
    /// ThresholdType and ThresholdClass report this binding's managed type and JNI class to the
    /// base Java.Lang.Object.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    
    protected override global::System.Type ThresholdType {
        get {
            return _members.ManagedPeerType;
        }
    }
    
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    
    protected override global::System.IntPtr ThresholdClass {
        get {
            return _members.JniPeerType.PeerReference.Handle;
        }
    }
    
    /// <summary>
    /// Used when an existing Java object reference is wrapped, for example by GetObject; transfer
    /// says whether the new wrapper takes ownership of that reference.
    /// </summary>
    internal Tealium (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : 
            base (javaReference, transfer)
    {
    }
    
    /// <summary>
    /// One table for the whole class, shared by all instances; every __id string in the methods
    /// below is looked up through it to find the JNI method or field.
    /// </summary>
    static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/tealium/core/Tealium", typeof (global::Com.Tealium.Core.Tealium));
    /// <summary>
    /// Raw JNI class handle of the Java class, taken from the shared member table.
    /// </summary>
    internal static global::System.IntPtr class_ref {
        get {
            return global::Com.Tealium.Core.Tealium._members.JniPeerType.PeerReference.Handle;
        }
    }
    
    /// <summary>
    /// Targets the Kotlin synthetic constructor whose last parameter is a DefaultConstructorMarker;
    /// Kotlin uses that parameter only to make the signature distinct, and callers normally pass
    /// null for it.
    /// </summary>
    [global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Lcom/tealium/core/TealiumConfig;Lkotlin/jvm/functions/Function1;Lkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
    
    public unsafe Tealium (string key, global::Com.Tealium.Core.TealiumConfig config, global::Kotlin.Jvm.Functions.IFunction1 onReady, global::Kotlin.Jvm.Internal.DefaultConstructorMarker _constructor_marker) : 
            base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        // A non-zero handle means this wrapper is already bound to a Java object, so no second
        // Java object is created.
        if (Handle != IntPtr.Zero)
            return;
        
        // Creates a Java string as a local reference; the finally block deletes it even if
        // construction throws.
        var native_key = global::Android.Runtime.JNIEnv.NewString (key);
        try {
            const string __id = "(Ljava/lang/String;Lcom/tealium/core/TealiumConfig;Lkotlin/jvm/functions/Function1;Lkotlin/jvm/internal/DefaultConstructorMarker;)V";
            var __args = stackalloc JniArgumentValue [4];
            __args [0] = new JniArgumentValue (native_key);
            // A null managed argument becomes a zero handle, which Java receives as null; the same
            // holds for onReady and the marker.
            __args [1] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
            __args [2] = new JniArgumentValue ((onReady == null) ? IntPtr.Zero : ((global::Java.Lang.Object) onReady).Handle);
            __args [3] = new JniArgumentValue ((_constructor_marker == null) ? IntPtr.Zero : ((global::Java.Lang.Object) _constructor_marker).Handle);
            // StartCreateInstance returns the new Java object for this runtime type, SetHandle
            // binds this wrapper to it and takes over the local reference, and
            // FinishCreateInstance completes construction with the same arguments; the handle must
            // be set before the finish step so the managed peer is bound while construction
            // completes.
            var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance (__id, this, __args);
        } finally {
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_key);
            // Keeps the argument wrappers reachable until the JNI call has returned, so their Java
            // references are not released while Java may still be using them.
            global::System.GC.KeepAlive (config);
            global::System.GC.KeepAlive (onReady);
            global::System.GC.KeepAlive (_constructor_marker);
        }
    }
    
    /// <summary>
    /// With params, AddEventTrigger(a, b) arrives here as a two-element array and is passed to Java
    /// as a two-element Java array.
    /// </summary>
    [global::Android.Runtime.Register ("addEventTrigger", "([Lcom/tealium/core/events/EventTrigger;)V", "")]
    
    public unsafe void AddEventTrigger (params global::Com.Tealium.Core.Events.IEventTrigger[]? trigger)
    {
        const string __id = "addEventTrigger.([Lcom/tealium/core/events/EventTrigger;)V";
        // Copies the managed array into a new Java array held as a local reference; a null array
        // gives a zero handle, and the finally block then skips the copy-back and delete.
        var native_trigger = global::Android.Runtime.JNIEnv.NewArray (trigger);
        try {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_trigger);
            // The abstract form dispatches through the Java object's own implementation of the
            // method, unlike the nonvirtual calls used by most other members here.
            _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
        } finally {
            if (trigger != null) {
                // Copies the Java array's elements back into the managed array, so any element the
                // Java method replaced is visible to the caller, then frees the local reference.
                global::Android.Runtime.JNIEnv.CopyArray (native_trigger, trigger);
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_trigger);
            }
            global::System.GC.KeepAlive (trigger);
        }
    }
    
    /// <summary>
    /// A null name is sent to Java as null, since it yields a zero handle.
    /// </summary>
    [global::Android.Runtime.Register ("cancelTimedEvent", "(Ljava/lang/String;)V", "")]
    
    public unsafe void CancelTimedEvent (string? name)
    {
        const string __id = "cancelTimedEvent.(Ljava/lang/String;)V";
        var native_name = global::Android.Runtime.JNIEnv.NewString (name);
        try {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_name);
            _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
        } finally {
            // Frees the JNI local reference; without this, references accumulate in the calling
            // thread's local frame until it returns to Java.
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
        }
    }
    
    /// <summary>
    /// Methods without parameters pass null instead of an argument block.
    /// </summary>
    [global::Android.Runtime.Register ("clearStoredVisitorIds", "()V", "")]
    
    public unsafe void ClearStoredVisitorIds ()
    {
        const string __id = "clearStoredVisitorIds.()V";
        // The nonvirtual form calls the method as declared on this Java class.
        _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
    }
    
    /// <summary>
    /// Each read calls the Java getter and returns the wrapper GetObject finds or creates for the
    /// returned reference, or null when Java returns null.
    /// </summary>
    public unsafe global::Com.Tealium.Core.TealiumConfig Config {
        [global::Android.Runtime.Register ("getConfig", "()Lcom/tealium/core/TealiumConfig;", "")]
        get {
            const string __id = "getConfig.()Lcom/tealium/core/TealiumConfig;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.TealiumConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    public unsafe global::Com.Tealium.Core.Consent.ConsentManager ConsentManager {
        [global::Android.Runtime.Register ("getConsentManager", "()Lcom/tealium/core/consent/ConsentManager;", "")]
        get {
            const string __id = "getConsentManager.()Lcom/tealium/core/consent/ConsentManager;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Typed as an interface; GetObject supplies a wrapper that implements it around whatever Java
    /// object the getter returns.
    /// </summary>
    public unsafe global::Com.Tealium.Core.Persistence.IDataLayer DataLayer {
        [global::Android.Runtime.Register ("getDataLayer", "()Lcom/tealium/core/persistence/DataLayer;", "")]
        get {
            const string __id = "getDataLayer.()Lcom/tealium/core/persistence/DataLayer;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Returns a wrapper of the Java subscribable events object, fetched again on every read.
    /// </summary>
    public unsafe global::Com.Tealium.Core.Messaging.ISubscribable Events {
        [global::Android.Runtime.Register ("getEvents", "()Lcom/tealium/core/messaging/Subscribable;", "")]
        get {
            const string __id = "getEvents.()Lcom/tealium/core/messaging/Subscribable;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.ISubscribable> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Copies the Java string into a managed string and releases the local reference; a null Java
    /// result gives null.
    /// </summary>
    public unsafe string? Key {
        [global::Android.Runtime.Register ("getKey", "()Ljava/lang/String;", "")]
        get {
            const string __id = "getKey.()Ljava/lang/String;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    public unsafe global::Com.Tealium.Core.ILogging Logger {
        [global::Android.Runtime.Register ("getLogger", "()Lcom/tealium/core/Logging;", "")]
        get {
            const string __id = "getLogger.()Lcom/tealium/core/Logging;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILogging> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Returns the Java module manager wrapped on each read, the same way as the other
    /// object-valued properties.
    /// </summary>
    public unsafe global::Com.Tealium.Core.ModuleManager Modules {
        [global::Android.Runtime.Register ("getModules", "()Lcom/tealium/core/ModuleManager;", "")]
        get {
            const string __id = "getModules.()Lcom/tealium/core/ModuleManager;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ModuleManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    public unsafe global::Com.Tealium.Core.Session Session {
        [global::Android.Runtime.Register ("getSession", "()Lcom/tealium/core/Session;", "")]
        get {
            const string __id = "getSession.()Lcom/tealium/core/Session;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Session> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Read from Java on every access, so the managed side never holds a stale copy.
    /// </summary>
    public unsafe string? VisitorId {
        [global::Android.Runtime.Register ("getVisitorId", "()Ljava/lang/String;", "")]
        get {
            const string __id = "getVisitorId.()Ljava/lang/String;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
    
    /// <summary>
    /// Forwards the id as a Java string; null passes Java null.
    /// </summary>
    [global::Android.Runtime.Register ("joinTrace", "(Ljava/lang/String;)V", "")]
    
    public unsafe void JoinTrace (string? id)
    {
        const string __id = "joinTrace.(Ljava/lang/String;)V";
        var native_id = global::Android.Runtime.JNIEnv.NewString (id);
        try {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_id);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
        } finally {
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_id);
        }
    }
    
    /// <summary>
    /// KillTraceVisitorSession and LeaveTrace take no arguments and only forward the call to Java.
    /// </summary>
    [global::Android.Runtime.Register ("killTraceVisitorSession", "()V", "")]
    
    public unsafe void KillTraceVisitorSession ()
    {
        const string __id = "killTraceVisitorSession.()V";
        _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
    }
    
    [global::Android.Runtime.Register ("leaveTrace", "()V", "")]
    
    public unsafe void LeaveTrace ()
    {
        const string __id = "leaveTrace.()V";
        _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
    }
    
    /// <summary>
    /// Removes by name string, whereas AddEventTrigger takes trigger objects; the name is sent as a
    /// Java string and freed afterwards.
    /// </summary>
    [global::Android.Runtime.Register ("removeEventTrigger", "(Ljava/lang/String;)V", "")]
    
    public unsafe void RemoveEventTrigger (string? name)
    {
        const string __id = "removeEventTrigger.(Ljava/lang/String;)V";
        var native_name = global::Android.Runtime.JNIEnv.NewString (name);
        try {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_name);
            _members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
        } finally {
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
        }
    }
    
    /// <summary>
    /// ResetVisitorId and SendQueuedDispatches are argument-free forwards to the matching Java
    /// methods.
    /// </summary>
    [global::Android.Runtime.Register ("resetVisitorId", "()V", "")]
    
    public unsafe void ResetVisitorId ()
    {
        const string __id = "resetVisitorId.()V";
        _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
    }
    
    [global::Android.Runtime.Register ("sendQueuedDispatches", "()V", "")]
    
    public unsafe void SendQueuedDispatches ()
    {
        const string __id = "sendQueuedDispatches.()V";
        _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
    }
    
    /// <summary>
    /// Returns a boxed Java Long, which is null when Java returns null, so callers must check
    /// before reading its value.
    /// </summary>
    [global::Android.Runtime.Register ("startTimedEvent", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/Long;", "")]
    
    public unsafe global::Java.Lang.Long StartTimedEvent (string name, Map data)
    {
        const string __id = "startTimedEvent.(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/Long;";
        var native_name = global::Android.Runtime.JNIEnv.NewString (name);
        // Converts the managed dictionary into a Java map held as a local reference; a null
        // dictionary gives a zero handle.
        var native_data = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (data);
        try {
            var __args = stackalloc JniArgumentValue [2];
            __args [0] = new JniArgumentValue (native_name);
            __args [1] = new JniArgumentValue (native_data);
            var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
            return global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        } finally {
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_data);
            // Keeps the managed dictionary reachable until Java has finished with the converted
            // map.
            global::System.GC.KeepAlive (data);
        }
    }
    
    /// <summary>
    /// Same shape as StartTimedEvent without the data map; the result is a Java Long that may be
    /// null.
    /// </summary>
    [global::Android.Runtime.Register ("stopTimedEvent", "(Ljava/lang/String;)Ljava/lang/Long;", "")]
    
    public unsafe global::Java.Lang.Long StopTimedEvent (string? name)
    {
        const string __id = "stopTimedEvent.(Ljava/lang/String;)Ljava/lang/Long;";
        var native_name = global::Android.Runtime.JNIEnv.NewString (name);
        try {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (native_name);
            var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
            return global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        } finally {
            global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
        }
    }
    
    /// <summary>
    /// The dispatch interface is cast to Java.Lang.Object to reach its JNI handle; a null dispatch
    /// is sent as Java null.
    /// </summary>
    [global::Android.Runtime.Register ("track", "(Lcom/tealium/dispatcher/Dispatch;)V", "")]
    
    public unsafe void Track (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
    {
        const string __id = "track.(Lcom/tealium/dispatcher/Dispatch;)V";
        try {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue ((dispatch == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
        } finally {
            global::System.GC.KeepAlive (dispatch);
        }
    }
    
    /// <summary>
    /// Wraps the returned Java map as a dictionary with string keys and Java object values, so
    /// callers must convert each value themselves.
    /// </summary>
    [global::Android.Runtime.Register ("gatherTrackData", "()Ljava/util/Map;", "")]
    
    public unsafe IDictionary<string, global::Java.Lang.Object> GatherTrackData ()
    {
        const string __id = "gatherTrackData.()Ljava/util/Map;";
        var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
        return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
    }

    /// <summary>
    /// Wraps the Kotlin companion object; its methods are instance calls, made on the object that
    /// CompanionInstance reads from the static field.
    /// </summary>
    [global::Android.Runtime.Register ("com/tealium/core/Tealium$Companion", DoNotGenerateAcw=true)]
    public sealed class Companion : global::Java.Lang.Object {
        /// <summary>
        /// A member table separate from the outer class's, because these methods belong to the
        /// companion's own Java class.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/tealium/core/Tealium$Companion", typeof (global::Com.Tealium.Core.Tealium.Companion));
        internal static global::System.IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }
        
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get {
                return _members;
            }
        }
        
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        
        protected override global::System.Type ThresholdType {
            get {
                return _members.ManagedPeerType;
            }
        }
        
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        
        protected override global::System.IntPtr ThresholdClass {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }
        
        /// <summary>
        /// Used when GetObject wraps an existing companion reference, as CompanionInstance does.
        /// </summary>
        internal Companion (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : 
                base (javaReference, transfer)
        {
        }
        
        /// <summary>
        /// Builds a new companion Java object through the synthetic constructor, using the same
        /// handle check and start-bind-finish sequence as the outer constructor.
        /// </summary>
        [global::Android.Runtime.Register (".ctor", "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
        
        public unsafe Companion (global::Kotlin.Jvm.Internal.DefaultConstructorMarker _constructor_marker) : 
                base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;
            
            try {
                const string __id = "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V";
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((_constructor_marker == null) ? IntPtr.Zero : ((global::Java.Lang.Object) _constructor_marker).Handle);
                var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance (__id, this, __args);
            } finally {
                global::System.GC.KeepAlive (_constructor_marker);
            }
        }
        
        /// <summary>
        /// Passes the name, config and callback to Java and wraps the returned Java object; null
        /// config or callback are sent as Java null.
        /// </summary>
        [global::Android.Runtime.Register ("create", "(Ljava/lang/String;Lcom/tealium/core/TealiumConfig;Lkotlin/jvm/functions/Function1;)Lcom/tealium/core/Tealium;", "")]
        
        public unsafe global::Com.Tealium.Core.Tealium Create (string name, global::Com.Tealium.Core.TealiumConfig config, global::Kotlin.Jvm.Functions.IFunction1 onReady)
        {
            const string __id = "create.(Ljava/lang/String;Lcom/tealium/core/TealiumConfig;Lkotlin/jvm/functions/Function1;)Lcom/tealium/core/Tealium;";
            var native_name = global::Android.Runtime.JNIEnv.NewString (name);
            try {
                var __args = stackalloc JniArgumentValue [3];
                __args [0] = new JniArgumentValue (native_name);
                __args [1] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
                __args [2] = new JniArgumentValue ((onReady == null) ? IntPtr.Zero : ((global::Java.Lang.Object) onReady).Handle);
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Tealium> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
                global::System.GC.KeepAlive (config);
                global::System.GC.KeepAlive (onReady);
            }
        }
        
        /// <summary>
        /// Sends the name to the Java destroy method and frees the string afterwards.
        /// </summary>
        [global::Android.Runtime.Register ("destroy", "(Ljava/lang/String;)V", "")]
        
        public unsafe void Destroy (string name)
        {
            const string __id = "destroy.(Ljava/lang/String;)V";
            var native_name = global::Android.Runtime.JNIEnv.NewString (name);
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_name);
                _members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
            }
        }
        
        /// <summary>
        /// Returns the wrapper for the Java object matching the name, or null when Java returns
        /// null.
        /// </summary>
        [global::Android.Runtime.Register ("get", "(Ljava/lang/String;)Lcom/tealium/core/Tealium;", "")]
        
        public unsafe global::Com.Tealium.Core.Tealium Get (string name)
        {
            const string __id = "get.(Ljava/lang/String;)Lcom/tealium/core/Tealium;";
            var native_name = global::Android.Runtime.JNIEnv.NewString (name);
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_name);
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
                return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Tealium> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
            }
        }
        
        /// <summary>
        /// Wraps the Java set of names as a managed collection of strings.
        /// </summary>
        [global::Android.Runtime.Register ("names", "()Ljava/util/Set;", "")]
        
        public unsafe global::System.Collections.Generic.ICollection<string?> Names ()
        {
            const string __id = "names.()Ljava/util/Set;";
            var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
            return global::Android.Runtime.JavaSet<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
        }
        
    }
}
