/*
 * Exposes a Java form-listener data object to managed code through JNI, and lets managed
 * subclasses answer the same getters when Java calls them. Each public getter calls its Java
 * method by name and signature through the shared _members table. It then turns the returned local
 * reference into a managed string or peer object, or returns a primitive directly. Each getter's
 * Register attribute names a handler method, which builds and caches a delegate to an n_ callback
 * on first request. That callback finds the managed instance behind the Java this and returns the
 * overridden value in JNI form. The constructors create the Java object first and then bind this
 * managed peer to it.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk;

/// <summary>
/// Wrapper class for passing form listener's arguments when implementation of a Obvetra feedback form events.
/// </summary>
[Register("com/obvetra/digital/mobilesdk/MDFormListenerData", DoNotGenerateAcw = true)]
public unsafe class MDFormListenerData : Java.Lang.Object
{
    /// <summary>
    /// Binds this type to its Java class path; every constructor, every getter and the class_ref
    /// and threshold members look up Java methods through this one table.
    /// </summary>
    private static readonly JniPeerMembers _members = new XAPeerMembers("com/obvetra/digital/mobilesdk/MDFormListenerData", typeof(MDFormListenerData));

    /// <summary>
    /// Cached callback delegates, one per getter; each stays null until its Get...Handler method is
    /// first called, which fills it, and later calls reuse it.
    /// </summary>
    private static Delegate cb_getEngagementId;
    private static Delegate cb_getFormHeaderAppearanceDisplay;
    private static Delegate cb_getFormHeaderAppearanceSet;
    private static Delegate cb_getFormLocaleDisplay;
    private static Delegate cb_getFormLocaleSet;
    private static Delegate cb_getFormTriggerType;
    private static Delegate cb_isBlocked;
    private static Delegate cb_getTimestamp;
    private static Delegate cb_getUrl;

    /// <summary>
    /// Raw JNI handle of the Java class, resolved through _members.
    /// </summary>
    internal static IntPtr class_ref => _members.JniPeerType.PeerReference.Handle;

    /// <summary>
    /// Handing the base Java.Lang.Object this table makes its own member lookups use this class
    /// rather than a parent's.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override JniPeerMembers JniPeerMembers => _members;

    /// <summary>
    /// ThresholdClass and ThresholdType report this type's Java class and managed type to the base
    /// Java.Lang.Object.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override Type ThresholdType => _members.ManagedPeerType;

    /// <summary>
    /// Wraps a Java object that already exists; transfer decides whether this peer takes over the
    /// given reference or leaves it to the caller.
    /// </summary>
    protected MDFormListenerData(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Creates the Java object from a long, a string and a trigger type, in the order the Java
    /// signature gives; a null p2 is sent as a Java null.
    /// </summary>
    [Register(".ctor", "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;)V", "")]
    protected unsafe MDFormListenerData(long p0, string p1, FormTriggerType p2) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;)V";
        // A non-zero handle means the Java object already exists and this peer is being bound to
        // it, so building another would tie a second Java object to the same peer.
        if (Handle != IntPtr.Zero)
            return;
        // Copies the managed string into a new Java string local reference, which the finally
        // block frees once the Java constructor has run.
        IntPtr nativeP1 = JNIEnv.NewString(p1);
        try
        {
            // Arguments sit on the stack in descriptor order, so each index must match its
            // position in id; changing the signature means changing both.
            JniArgumentValue* args = stackalloc JniArgumentValue[3];
            args[0] = new JniArgumentValue(p0);
            args[1] = new JniArgumentValue(nativeP1);
            args[2] = new JniArgumentValue(p2 == null ? IntPtr.Zero : p2.Handle);
            // StartCreateInstance makes the Java object, SetHandle binds it to this peer and takes
            // over its local reference, and FinishCreateInstance completes construction; SetHandle
            // must stay between the two.
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            // Freeing the string reference here stops JNI local references from piling up on this
            // thread.
            JNIEnv.DeleteLocalRef(nativeP1);
            // Keeps the managed p2 peer from being collected while Java still reads its raw
            // handle.
            GC.KeepAlive(p2);
        }
    }

    /// <summary>
    /// Same steps as the three-argument constructor, adding two appearance modes; each null mode is
    /// sent as a Java null, and each mode is kept alive until the call ends.
    /// </summary>
    [Register(".ctor", "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;)V", "")]
    protected unsafe MDFormListenerData(long p0, string p1, FormTriggerType p2, MDAppearanceMode p3, MDAppearanceMode p4) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;)V";
        if (Handle != IntPtr.Zero)
            return;
        IntPtr nativeP1 = JNIEnv.NewString(p1);
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[5];
            args[0] = new JniArgumentValue(p0);
            args[1] = new JniArgumentValue(nativeP1);
            args[2] = new JniArgumentValue(p2 == null ? IntPtr.Zero : p2.Handle);
            args[3] = new JniArgumentValue(p3 == null ? IntPtr.Zero : p3.Handle);
            args[4] = new JniArgumentValue(p4 == null ? IntPtr.Zero : p4.Handle);
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            JNIEnv.DeleteLocalRef(nativeP1);
            GC.KeepAlive(p2);
            GC.KeepAlive(p3);
            GC.KeepAlive(p4);
        }
    }

    /// <summary>
    /// Adds a second string and a boolean after the trigger type; both strings get their own local
    /// references, each freed in finally.
    /// </summary>
    [Register(".ctor", "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;Ljava/lang/String;Z)V", "")]
    protected unsafe MDFormListenerData(long p0, string p1, FormTriggerType p2, string p3, bool p4) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;Ljava/lang/String;Z)V";
        if (Handle != IntPtr.Zero)
            return;
        IntPtr nativeP1 = JNIEnv.NewString(p1);
        IntPtr nativeP3 = JNIEnv.NewString(p3);
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[5];
            args[0] = new JniArgumentValue(p0);
            args[1] = new JniArgumentValue(nativeP1);
            args[2] = new JniArgumentValue(p2 == null ? IntPtr.Zero : p2.Handle);
            args[3] = new JniArgumentValue(nativeP3);
            args[4] = new JniArgumentValue(p4);
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            JNIEnv.DeleteLocalRef(nativeP1);
            JNIEnv.DeleteLocalRef(nativeP3);
            // Only p2 needs KeepAlive here: the strings are already Java copies and p4 is a plain
            // value.
            GC.KeepAlive(p2);
        }
    }

    /// <summary>
    /// Widest constructor: three strings and three peer objects, passed as seven arguments in
    /// descriptor order.
    /// </summary>
    [Register(".ctor", "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;Ljava/lang/String;Ljava/lang/String;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;)V", "")]
    protected unsafe MDFormListenerData(long p0, string p1, FormTriggerType p2, string p3, string p4, MDAppearanceMode p5, MDAppearanceMode p6) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(JLjava/lang/String;Lcom/obvetra/digital/mobilesdk/FormTriggerType;Ljava/lang/String;Ljava/lang/String;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;)V";
        if (Handle != IntPtr.Zero)
            return;
        IntPtr nativeP1 = JNIEnv.NewString(p1);
        IntPtr nativeP3 = JNIEnv.NewString(p3);
        IntPtr nativeP4 = JNIEnv.NewString(p4);
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[7];
            args[0] = new JniArgumentValue(p0);
            args[1] = new JniArgumentValue(nativeP1);
            args[2] = new JniArgumentValue(p2 == null ? IntPtr.Zero : p2.Handle);
            args[3] = new JniArgumentValue(nativeP3);
            args[4] = new JniArgumentValue(nativeP4);
            args[5] = new JniArgumentValue(p5 == null ? IntPtr.Zero : p5.Handle);
            args[6] = new JniArgumentValue(p6 == null ? IntPtr.Zero : p6.Handle);
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            // All three string references are freed and all three peer objects kept alive until
            // Java has used their handles.
            JNIEnv.DeleteLocalRef(nativeP1);
            JNIEnv.DeleteLocalRef(nativeP3);
            JNIEnv.DeleteLocalRef(nativeP4);
            GC.KeepAlive(p2);
            GC.KeepAlive(p5);
            GC.KeepAlive(p6);
        }
    }

    /// <summary>
    /// Named in EngagementId's Register attribute, so the runtime asks for it when binding a
    /// managed override; the first call creates the delegate and later calls return the cached one.
    /// </summary>
    private static Delegate GetGetEngagementIdHandler()
    {
        // JNINativeWrapper.CreateDelegate wraps n_GetEngagementId for the runtime's exception
        // handling at the JNI boundary.
        if (cb_getEngagementId == null)
            cb_getEngagementId = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetEngagementId));
        return cb_getEngagementId;
    }

    /// <summary>
    /// Runs when Java calls getEngagementId on an object backed by a managed subclass. It finds the
    /// existing peer without taking ownership of native__this, and returns the value as a new Java
    /// string local reference.
    /// </summary>
    private static IntPtr n_GetEngagementId(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        return JNIEnv.NewString(instance.EngagementId);
    }

    public virtual string EngagementId
    {
        [Register("getEngagementId", "()Ljava/lang/String;", "GetGetEngagementIdHandler")]
        get
        {
            // Invokes the Java getter virtually, so an override in a Java subclass answers as
            // well.
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getEngagementId.()Ljava/lang/String;", this, null);
            // TransferLocalRef lets GetString release the returned local reference after copying
            // its text.
            return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// Lazily builds and caches the callback for FormHeaderAppearanceDisplay.
    /// </summary>
    private static Delegate GetGetFormHeaderAppearanceDisplayHandler()
    {
        if (cb_getFormHeaderAppearanceDisplay == null)
            cb_getFormHeaderAppearanceDisplay = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFormHeaderAppearanceDisplay));
        return cb_getFormHeaderAppearanceDisplay;
    }

    private static IntPtr n_GetFormHeaderAppearanceDisplay(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        // ToLocalJniHandle gives Java a fresh local reference to the mode object returned by the
        // managed getter.
        return JNIEnv.ToLocalJniHandle(instance.FormHeaderAppearanceDisplay);
    }

    public virtual MDAppearanceMode FormHeaderAppearanceDisplay
    {
        [Register("getFormHeaderAppearanceDisplay", "()Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;", "GetGetFormHeaderAppearanceDisplayHandler")]
        get
        {
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getFormHeaderAppearanceDisplay.()Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;", this, null);
            // GetObject reuses or creates the managed MDAppearanceMode peer for the returned
            // reference and takes over that reference.
            return GetObject<MDAppearanceMode>(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// Lazily builds and caches the callback for FormHeaderAppearanceSet.
    /// </summary>
    private static Delegate GetGetFormHeaderAppearanceSetHandler()
    {
        if (cb_getFormHeaderAppearanceSet == null)
            cb_getFormHeaderAppearanceSet = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFormHeaderAppearanceSet));
        return cb_getFormHeaderAppearanceSet;
    }

    private static IntPtr n_GetFormHeaderAppearanceSet(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        // Converts the managed mode back into a local handle Java can hold.
        return JNIEnv.ToLocalJniHandle(instance.FormHeaderAppearanceSet);
    }

    public virtual MDAppearanceMode FormHeaderAppearanceSet
    {
        [Register("getFormHeaderAppearanceSet", "()Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;", "GetGetFormHeaderAppearanceSetHandler")]
        get
        {
            // Same lookup as FormHeaderAppearanceDisplay, but through getFormHeaderAppearanceSet.
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getFormHeaderAppearanceSet.()Lcom/obvetra/digital/mobilesdk/MDAppearanceMode;", this, null);
            return GetObject<MDAppearanceMode>(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// Lazily builds and caches the callback for FormLocaleDisplay.
    /// </summary>
    private static Delegate GetGetFormLocaleDisplayHandler()
    {
        if (cb_getFormLocaleDisplay == null)
            cb_getFormLocaleDisplay = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFormLocaleDisplay));
        return cb_getFormLocaleDisplay;
    }

    private static IntPtr n_GetFormLocaleDisplay(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        // The managed string is returned as a new Java string local reference.
        return JNIEnv.NewString(instance.FormLocaleDisplay);
    }

    public virtual string FormLocaleDisplay
    {
        [Register("getFormLocaleDisplay", "()Ljava/lang/String;", "GetGetFormLocaleDisplayHandler")]
        get
        {
            // Reads the locale string from Java and releases the reference after copying it.
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getFormLocaleDisplay.()Ljava/lang/String;", this, null);
            return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// Lazily builds and caches the callback for FormLocaleSet.
    /// </summary>
    private static Delegate GetGetFormLocaleSetHandler()
    {
        if (cb_getFormLocaleSet == null)
            cb_getFormLocaleSet = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFormLocaleSet));
        return cb_getFormLocaleSet;
    }

    private static IntPtr n_GetFormLocaleSet(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        return JNIEnv.NewString(instance.FormLocaleSet);
    }

    public virtual string FormLocaleSet
    {
        [Register("getFormLocaleSet", "()Ljava/lang/String;", "GetGetFormLocaleSetHandler")]
        get
        {
            // Same string path as FormLocaleDisplay, through getFormLocaleSet.
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getFormLocaleSet.()Ljava/lang/String;", this, null);
            return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// Lazily builds and caches the callback for FormTriggerType.
    /// </summary>
    private static Delegate GetGetFormTriggerTypeHandler()
    {
        if (cb_getFormTriggerType == null)
            cb_getFormTriggerType = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFormTriggerType));
        return cb_getFormTriggerType;
    }

    private static IntPtr n_GetFormTriggerType(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        // Hands Java a local reference to the trigger type object of the managed instance.
        return JNIEnv.ToLocalJniHandle(instance.FormTriggerType);
    }

    public virtual FormTriggerType FormTriggerType
    {
        [Register("getFormTriggerType", "()Lcom/obvetra/digital/mobilesdk/FormTriggerType;", "GetGetFormTriggerTypeHandler")]
        get
        {
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getFormTriggerType.()Lcom/obvetra/digital/mobilesdk/FormTriggerType;", this, null);
            // GetObject takes over the returned reference and yields the managed FormTriggerType
            // peer.
            return GetObject<FormTriggerType>(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }

    /// <summary>
    /// Uses a boolean-returning delegate shape, unlike the object-returning handlers above.
    /// </summary>
    private static Delegate GetIsBlockedHandler()
    {
        if (cb_isBlocked == null)
            cb_isBlocked = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_Z(n_IsBlocked));
        return cb_isBlocked;
    }

    private static bool n_IsBlocked(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        // The bool goes back to Java directly, so no reference is created.
        return instance.IsBlocked;
    }

    public virtual bool IsBlocked
    {
        [Register("isBlocked", "()Z", "GetIsBlockedHandler")]
        get
        {
            // InvokeVirtualBooleanMethod returns a primitive, so nothing needs releasing.
            return _members.InstanceMethods.InvokeVirtualBooleanMethod("isBlocked.()Z", this, null);
        }
    }

    /// <summary>
    /// Uses a long-returning delegate shape for the Timestamp callback.
    /// </summary>
    private static Delegate GetGetTimestampHandler()
    {
        if (cb_getTimestamp == null)
            cb_getTimestamp = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_J(n_GetTimestamp));
        return cb_getTimestamp;
    }

    private static long n_GetTimestamp(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        return instance.Timestamp;
    }

    public virtual long Timestamp
    {
        [Register("getTimestamp", "()J", "GetGetTimestampHandler")]
        get
        {
            // Returns the Java long as it is; no unit conversion happens here.
            return _members.InstanceMethods.InvokeVirtualInt64Method("getTimestamp.()J", this, null);
        }
    }

    /// <summary>
    /// Lazily builds and caches the callback for Url.
    /// </summary>
    private static Delegate GetGetUrlHandler()
    {
        if (cb_getUrl == null)
            cb_getUrl = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetUrl));
        return cb_getUrl;
    }

    private static IntPtr n_GetUrl(IntPtr jnienv, IntPtr native__this)
    {
        var instance = GetObject<MDFormListenerData>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        return JNIEnv.NewString(instance.Url);
    }

    public virtual string Url
    {
        [Register("getUrl", "()Ljava/lang/String;", "GetGetUrlHandler")]
        get
        {
            // Same string path as EngagementId, through getUrl.
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getUrl.()Ljava/lang/String;", this, null);
            return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
        }
    }
}
