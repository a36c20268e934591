/*
 * Wraps Java objects that implement several listener interfaces so managed code can hold them and
 * call them, with one invoker class per interface. Each invoker's constructor checks that the Java
 * handle really is an instance of its interface. It then keeps a global reference to the object's
 * runtime class for later method lookups. Managed-to-Java calls go through instance methods that
 * resolve and cache a JNI method ID, pack the arguments into a stack JValue buffer and free any
 * local references they created. Java-to-managed calls enter through static n_ methods, reached by
 * cached static delegates, which rebuild managed wrappers from the raw handles and forward to the
 * listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Internal.Listeners {
    /// <summary>
    /// Invoker for the background listener. It carries only the handle check and the
    /// class-reference bookkeeping, with no callback methods of its own.
    /// </summary>
    [Register("com/tealium/internal/listeners/BackgroundListener", DoNotGenerateAcw = true)]
    internal class IBackgroundListenerInvoker : Java.Lang.Object, IBackgroundListener {
        /// <summary>
        /// Shared by every instance of this invoker. It binds the JNI type name to the managed type
        /// and supplies both the interface class handle used by Validate and the ThresholdType
        /// value.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/internal/listeners/BackgroundListener", typeof(IBackgroundListenerInvoker));

        /// <summary>
        /// Global reference to the wrapped object's actual runtime class. It is set in the
        /// constructor, released in Dispose, and left at IntPtr.Zero after disposal.
        /// </summary>
        IntPtr class_ref;

        /// <summary>
        /// Handle of the interface class itself, unlike class_ref, which is the concrete class of
        /// one wrapped object.
        /// </summary>
        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Returns the per-instance runtime class rather than the interface class, so lookups made
        /// through the base object resolve against what the Java object actually is.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Returns the managed wrapper for the handle, either an existing one or a new one. The
        /// transfer value decides whether the caller's reference is taken over or left with the
        /// caller.
        /// </summary>
        public static IBackgroundListener GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<IBackgroundListener>(handle, transfer);
        }

        /// <summary>
        /// Runs inside the constructor initializer, so a handle of the wrong type throws
        /// InvalidCastException before the base constructor takes ownership of it. The message
        /// names the object's real Java class.
        /// </summary>
        static IntPtr Validate(IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.tealium.internal.listeners.BackgroundListener'.");
            return handle;
        }

        /// <summary>
        /// The order matters here. The global class ref is deleted and zeroed first, so a second
        /// Dispose call finds IntPtr.Zero and skips the delete, and only then does the base release
        /// the object handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public IBackgroundListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            // GetObjectClass returns a local reference that is valid only in the current JNI
            // frame. It is promoted to a global reference that outlives the constructor, and the
            // local one is dropped so local references don't pile up.
            IntPtr localClass = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localClass);
            JNIEnv.DeleteLocalRef(localClass);
        }
    }

    /// <summary>
    /// Invoker for the battery listener. Besides the same handle bookkeeping, it carries one
    /// boolean callback in both directions.
    /// </summary>
    [Register("com/tealium/internal/listeners/BatteryUpdateListener", DoNotGenerateAcw = true)]
    internal class IBatteryUpdateListenerInvoker : Java.Lang.Object, IBatteryUpdateListener {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/internal/listeners/BatteryUpdateListener", typeof(IBatteryUpdateListenerInvoker));

        IntPtr class_ref;

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        public static IBatteryUpdateListener GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<IBatteryUpdateListener>(handle, transfer);
        }

        static IntPtr Validate(IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.tealium.internal.listeners.BatteryUpdateListener'.");
            return handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public IBatteryUpdateListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            IntPtr localClass = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localClass);
            JNIEnv.DeleteLocalRef(localClass);
        }

        /// <summary>
        /// Kept in a static field, so the same delegate object is handed out on every request and
        /// stays reachable while native code may call it.
        /// </summary>
        static Delegate cb_onBatteryUpdate_Z;

        /// <summary>
        /// Creates the wrapper delegate on the first call only. The cast picks a delegate type
        /// whose shape matches n_OnBatteryUpdate_Z: the JNI env and this pointers, one boolean and
        /// a void result.
        /// </summary>
        static Delegate GetOnBatteryUpdate_ZHandler()
        {
            if (cb_onBatteryUpdate_Z == null)
                cb_onBatteryUpdate_Z = JNINativeWrapper.CreateDelegate((_JniMarshal_PPZ_V) n_OnBatteryUpdate_Z);
            return cb_onBatteryUpdate_Z;
        }

        /// <summary>
        /// Entry point from Java. It finds or builds the managed listener for native__this without
        /// taking ownership of the handle, since the callback's references belong to the JNI frame,
        /// and forwards the flag unchanged.
        /// </summary>
        static void n_OnBatteryUpdate_Z(IntPtr jnienv, IntPtr native__this, bool p0)
        {
            var listener = GetObject<IBatteryUpdateListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            listener.OnBatteryUpdate(p0);
        }

        /// <summary>
        /// Per-instance cache of the JNI method ID. It stays zero until the first OnBatteryUpdate
        /// call resolves it against class_ref.
        /// </summary>
        IntPtr id_onBatteryUpdate_Z;

        /// <summary>
        /// Resolves the ID once, using descriptor (Z)V: one boolean argument and a void return. It
        /// then passes the flag in a one-slot stack buffer, so no heap allocation or reference
        /// cleanup is needed.
        /// </summary>
        public unsafe void OnBatteryUpdate(bool p0)
        {
            if (id_onBatteryUpdate_Z == IntPtr.Zero)
                id_onBatteryUpdate_Z = JNIEnv.GetMethodID(class_ref, "onBatteryUpdate", "(Z)V");
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(p0);
            JNIEnv.CallVoidMethod(Handle, id_onBatteryUpdate_Z, args);
        }
    }

    /// <summary>
    /// Invoker for the HTTP error listener, whose callback takes a string and a Throwable.
    /// </summary>
    [Register("com/tealium/internal/listeners/CollectHttpErrorListener", DoNotGenerateAcw = true)]
    internal class ICollectHttpErrorListenerInvoker : Java.Lang.Object, ICollectHttpErrorListener {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/internal/listeners/CollectHttpErrorListener", typeof(ICollectHttpErrorListenerInvoker));

        IntPtr class_ref;

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        public static ICollectHttpErrorListener GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<ICollectHttpErrorListener>(handle, transfer);
        }

        static IntPtr Validate(IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.tealium.internal.listeners.CollectHttpErrorListener'.");
            return handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public ICollectHttpErrorListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            IntPtr localClass = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localClass);
            JNIEnv.DeleteLocalRef(localClass);
        }

        /// <summary>
        /// Like every cb_ field here, it is filled lazily by its Get...Handler method and reused
        /// after that.
        /// </summary>
        static Delegate cb_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_;

        static Delegate GetOnCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_Handler()
        {
            if (cb_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_ == null)
                cb_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLL_V) n_OnCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_);
            return cb_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_;
        }

        /// <summary>
        /// Converts the Java string to a managed string and wraps the Throwable handle as a managed
        /// object, taking ownership of neither, before forwarding both to the listener.
        /// </summary>
        static void n_OnCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
        {
            var listener = GetObject<ICollectHttpErrorListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var url = JNIEnv.GetString(native_p0, JniHandleOwnership.DoNotTransfer);
            var error = GetObject<Java.Lang.Throwable>(native_p1, JniHandleOwnership.DoNotTransfer);
            listener.OnCollectHttpError(url, error);
        }

        /// <summary>
        /// Cached method ID for onCollectHttpError; zero means it has not been looked up yet.
        /// </summary>
        IntPtr id_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_;

        /// <summary>
        /// The string must become a new Java string, which is a local reference. The Throwable
        /// already wraps a Java object, so its handle is passed directly, and a null becomes
        /// IntPtr.Zero, which Java receives as null.
        /// </summary>
        public unsafe void OnCollectHttpError(string p0, Java.Lang.Throwable p1)
        {
            if (id_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_ == IntPtr.Zero)
                id_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_ = JNIEnv.GetMethodID(class_ref, "onCollectHttpError", "(Ljava/lang/String;Ljava/lang/Throwable;)V");
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            JValue* args = stackalloc JValue[2];
            args[0] = new JValue(nativeP0);
            args[1] = new JValue(p1 == null ? IntPtr.Zero : p1.Handle);
            JNIEnv.CallVoidMethod(Handle, id_onCollectHttpError_Ljava_lang_String_Ljava_lang_Throwable_, args);
            // Deleted only after CallVoidMethod returns, because Java reads the string during the
            // call.
            JNIEnv.DeleteLocalRef(nativeP0);
        }
    }

    /// <summary>
    /// Invoker for the HTTP response listener. Its callback carries two strings, an int, a header
    /// map from string to list of strings, and a byte array.
    /// </summary>
    [Register("com/tealium/internal/listeners/CollectHttpResponseListener", DoNotGenerateAcw = true)]
    internal class ICollectHttpResponseListenerInvoker : Java.Lang.Object, ICollectHttpResponseListener {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/internal/listeners/CollectHttpResponseListener", typeof(ICollectHttpResponseListenerInvoker));

        IntPtr class_ref;

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        public static ICollectHttpResponseListener GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<ICollectHttpResponseListener>(handle, transfer);
        }

        static IntPtr Validate(IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.tealium.internal.listeners.CollectHttpResponseListener'.");
            return handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public ICollectHttpResponseListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            IntPtr localClass = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localClass);
            JNIEnv.DeleteLocalRef(localClass);
        }

        static Delegate cb_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB;

        static Delegate GetOnCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayBHandler()
        {
            if (cb_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB == null)
                cb_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLLILL_V) n_OnCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB);
            return cb_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB;
        }

        /// <summary>
        /// Turns each argument into its managed form: strings by value, the map as a JavaDictionary
        /// over the Java map, and the byte array as a managed array filled from the Java one. The
        /// int arrives as is.
        /// </summary>
        static void n_OnCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, int p2, IntPtr native_p3, IntPtr native_p4)
        {
            var listener = GetObject<ICollectHttpResponseListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var first = JNIEnv.GetString(native_p0, JniHandleOwnership.DoNotTransfer);
            var second = JNIEnv.GetString(native_p1, JniHandleOwnership.DoNotTransfer);
            var headers = JavaDictionary<string, IList<string>>.FromJniHandle(native_p3, JniHandleOwnership.DoNotTransfer);
            var body = (byte[]) JNIEnv.GetArray(native_p4, JniHandleOwnership.DoNotTransfer, typeof(byte));
            listener.OnCollectHttpResponse(first, second, p2, headers, body);
            // The listener worked on a managed array, so any bytes it changed are written back
            // into the Java array for the Java caller to see. A null array has nothing to copy.
            if (body != null)
                JNIEnv.CopyArray(body, native_p4);
        }

        IntPtr id_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB;

        /// <summary>
        /// Creates a local reference for each reference argument: Java strings from p0 and p1, a
        /// Java map from p3 and a Java byte array from p4. The int p2 goes by value.
        /// </summary>
        public unsafe void OnCollectHttpResponse(string p0, string p1, int p2, IDictionary<string, IList<string>> p3, byte[] p4)
        {
            if (id_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB == IntPtr.Zero)
                id_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB = JNIEnv.GetMethodID(class_ref, "onCollectHttpResponse", "(Ljava/lang/String;Ljava/lang/String;ILjava/util/Map;[B)V");
            IntPtr nativeP0 = JNIEnv.NewString(p0);
            IntPtr nativeP1 = JNIEnv.NewString(p1);
            IntPtr nativeP3 = JavaDictionary<string, IList<string>>.ToLocalJniHandle(p3);
            IntPtr nativeP4 = JNIEnv.NewArray(p4);
            // Five slots, in the order the descriptor lists the parameters (String, String, int,
            // Map, byte[]). Reordering them would hand values to the wrong Java parameters.
            JValue* args = stackalloc JValue[5];
            args[0] = new JValue(nativeP0);
            args[1] = new JValue(nativeP1);
            args[2] = new JValue(p2);
            args[3] = new JValue(nativeP3);
            args[4] = new JValue(nativeP4);
            JNIEnv.CallVoidMethod(Handle, id_onCollectHttpResponse_Ljava_lang_String_Ljava_lang_String_ILjava_util_Map_arrayB, args);
            // The strings and the map are freed only after the call, since Java reads them while
            // it runs.
            JNIEnv.DeleteLocalRef(nativeP0);
            JNIEnv.DeleteLocalRef(nativeP1);
            JNIEnv.DeleteLocalRef(nativeP3);
            // The Java array is copied back into p4 before its reference is deleted, so changes
            // Java made to the bytes reach the managed caller.
            if (p4 != null) {
                JNIEnv.CopyArray(nativeP4, p4);
                JNIEnv.DeleteLocalRef(nativeP4);
            }
        }
    }

    /// <summary>
    /// Invoker for the disable listener, whose callback receives the library's Tealium instance.
    /// </summary>
    [Register("com/tealium/internal/listeners/DisableListener", DoNotGenerateAcw = true)]
    internal class IDisableListenerInvoker : Java.Lang.Object, IDisableListener {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/internal/listeners/DisableListener", typeof(IDisableListenerInvoker));

        IntPtr class_ref;

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        public static IDisableListener GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<IDisableListener>(handle, transfer);
        }

        static IntPtr Validate(IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.tealium.internal.listeners.DisableListener'.");
            return handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public IDisableListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            IntPtr localClass = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localClass);
            JNIEnv.DeleteLocalRef(localClass);
        }

        static Delegate cb_onDisable_Lcom_tealium_library_Tealium_;

        static Delegate GetOnDisable_Lcom_tealium_library_Tealium_Handler()
        {
            if (cb_onDisable_Lcom_tealium_library_Tealium_ == null)
                cb_onDisable_Lcom_tealium_library_Tealium_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPL_V) n_OnDisable_Lcom_tealium_library_Tealium_);
            return cb_onDisable_Lcom_tealium_library_Tealium_;
        }

        /// <summary>
        /// Wraps the incoming instance handle as a managed Tealium object, without taking
        /// ownership, and forwards it to the listener.
        /// </summary>
        static void n_OnDisable_Lcom_tealium_library_Tealium_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var listener = GetObject<IDisableListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var instance = GetObject<Com.Tealium.Library.Tealium>(native_p0, JniHandleOwnership.DoNotTransfer);
            listener.OnDisable(instance);
        }

        IntPtr id_onDisable_Lcom_tealium_library_Tealium_;

        /// <summary>
        /// The argument is an existing Java peer, so its Handle is passed as is and nothing needs
        /// freeing afterwards. A null instance is sent as IntPtr.Zero.
        /// </summary>
        public unsafe void OnDisable(Com.Tealium.Library.Tealium p0)
        {
            if (id_onDisable_Lcom_tealium_library_Tealium_ == IntPtr.Zero)
                id_onDisable_Lcom_tealium_library_Tealium_ = JNIEnv.GetMethodID(class_ref, "onDisable", "(Lcom/tealium/library/Tealium;)V");
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(p0 == null ? IntPtr.Zero : p0.Handle);
            JNIEnv.CallVoidMethod(Handle, id_onDisable_Lcom_tealium_library_Tealium_, args);
        }
    }

    /// <summary>
    /// Invoker for the listener told when a dispatch is populated. Its callback takes one Dispatch
    /// object.
    /// </summary>
    [Register("com/tealium/internal/listeners/DispatchPopulatedListener", DoNotGenerateAcw = true)]
    internal class IDispatchPopulatedListenerInvoker : Java.Lang.Object, IDispatchPopulatedListener {
        static readonly JniPeerMembers _members = new XAPeerMembers("com/tealium/internal/listeners/DispatchPopulatedListener", typeof(IDispatchPopulatedListenerInvoker));

        IntPtr class_ref;

        static IntPtr java_class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        public static IDispatchPopulatedListener GetObject(IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<IDispatchPopulatedListener>(handle, transfer);
        }

        static IntPtr Validate(IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.tealium.internal.listeners.DispatchPopulatedListener'.");
            return handle;
        }

        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public IDispatchPopulatedListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            IntPtr localClass = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(localClass);
            JNIEnv.DeleteLocalRef(localClass);
        }

        /// <summary>
        /// Filled on the first request for the handler and then reused, as with the other
        /// callbacks.
        /// </summary>
        static Delegate cb_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_;

        static Delegate GetOnDispatchPopulated_Lcom_tealium_internal_data_Dispatch_Handler()
        {
            if (cb_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_ == null)
                cb_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPL_V) n_OnDispatchPopulated_Lcom_tealium_internal_data_Dispatch_);
            return cb_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_;
        }

        /// <summary>
        /// Same shape as the disable callback: the dispatch handle is wrapped without transfer and
        /// handed to the managed listener.
        /// </summary>
        static void n_OnDispatchPopulated_Lcom_tealium_internal_data_Dispatch_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var listener = GetObject<IDispatchPopulatedListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var dispatch = GetObject<Com.Tealium.Internal.Data.Dispatch>(native_p0, JniHandleOwnership.DoNotTransfer);
            listener.OnDispatchPopulated(dispatch);
        }

        IntPtr id_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_;

        /// <summary>
        /// Resolves the ID once against class_ref, using a descriptor that names the Dispatch
        /// class. It then passes the peer's handle, or IntPtr.Zero for null, in a single stack
        /// slot.
        /// </summary>
        public unsafe void OnDispatchPopulated(Com.Tealium.Internal.Data.Dispatch p0)
        {
            if (id_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_ == IntPtr.Zero)
                id_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_ = JNIEnv.GetMethodID(class_ref, "onDispatchPopulated", "(Lcom/tealium/internal/data/Dispatch;)V");
            JValue* args = stackalloc JValue[1];
            args[0] = new JValue(p0 == null ? IntPtr.Zero : p0.Handle);
            JNIEnv.CallVoidMethod(Handle, id_onDispatchPopulated_Lcom_tealium_internal_data_Dispatch_, args);
        }
    }
}
