/*
 * Wraps a Java view class that shows a gif, so managed code can create it and hand it an image
 * Uri. The constructors follow the Android view pattern of context, attribute set and int. Each
 * one builds the Java view and binds this peer to it, unless a handle already exists.
 * SetGifImageUri forwards its Uri to the Java method, and its registered handler lets a managed
 * subclass override receive calls made from Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk;

/// <summary>
/// Wrapper class displaying a gif.
/// </summary>
[Register("com/obvetra/digital/mobilesdk/MDGifView", DoNotGenerateAcw = true)]
public class MDGifView : Android.Views.View
{
    /// <summary>
    /// Peer table for the Java gif view class; every constructor and SetGifImageUri resolve their
    /// Java methods through it.
    /// </summary>
    private static readonly JniPeerMembers _members = new XAPeerMembers("com/obvetra/digital/mobilesdk/MDGifView", typeof(MDGifView));

    /// <summary>
    /// Cached delegate for the SetGifImageUri callback, created on first request and reused
    /// afterwards.
    /// </summary>
    private static Delegate cb_setGifImageUri_Landroid_net_Uri_;

    internal static IntPtr class_ref => _members.JniPeerType.PeerReference.Handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override JniPeerMembers JniPeerMembers => _members;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override Type ThresholdType => _members.ManagedPeerType;

    /// <summary>
    /// Wraps an existing Java view; transfer decides whether this peer owns the reference.
    /// </summary>
    protected MDGifView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Builds the Java view from a context alone; a null context is sent as a Java null.
    /// </summary>
    [Register(".ctor", "(Landroid/content/Context;)V", "")]
    public unsafe MDGifView(Android.Content.Context p0) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(Landroid/content/Context;)V";
        // Skips creation when the Java view already exists and this peer is only being bound to
        // it.
        if (Handle != IntPtr.Zero)
            return;
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            // StartCreateInstance, SetHandle and FinishCreateInstance run in this order so the
            // peer is bound to the new Java view before creation completes.
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            // Keeps the context peer from being collected while Java reads its raw handle.
            GC.KeepAlive(p0);
        }
    }

    /// <summary>
    /// The context and attribute-set form, which Android uses when inflating a view from a layout.
    /// </summary>
    [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
    public unsafe MDGifView(Android.Content.Context p0, Android.Util.IAttributeSet p1) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(Landroid/content/Context;Landroid/util/AttributeSet;)V";
        if (Handle != IntPtr.Zero)
            return;
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            args[1] = new JniArgumentValue(p1 == null ? IntPtr.Zero : p1.Handle);
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            GC.KeepAlive(p0);
            GC.KeepAlive(p1);
        }
    }

    /// <summary>
    /// Adds an int after the attribute set; as a plain value it needs no KeepAlive.
    /// </summary>
    [Register(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
    public unsafe MDGifView(Android.Content.Context p0, Android.Util.IAttributeSet p1, int p2) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
    {
        const string id = "(Landroid/content/Context;Landroid/util/AttributeSet;I)V";
        if (Handle != IntPtr.Zero)
            return;
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[3];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            args[1] = new JniArgumentValue(p1 == null ? IntPtr.Zero : p1.Handle);
            args[2] = new JniArgumentValue(p2);
            JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(id, GetType(), args);
            SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(id, this, args);
        }
        finally
        {
            GC.KeepAlive(p0);
            GC.KeepAlive(p1);
        }
    }

    /// <summary>
    /// Named in SetGifImageUri's Register attribute; its delegate takes the env, the Java this and
    /// one reference, and returns nothing.
    /// </summary>
    private static Delegate GetSetGifImageUri_Landroid_net_Uri_Handler()
    {
        if (cb_setGifImageUri_Landroid_net_Uri_ == null)
            cb_setGifImageUri_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetGifImageUri_Landroid_net_Uri_));
        return cb_setGifImageUri_Landroid_net_Uri_;
    }

    /// <summary>
    /// Called from Java on a managed subclass. It looks up the view and the Uri without taking
    /// ownership, since Java still owns those references, then runs the managed override.
    /// </summary>
    private static void n_SetGifImageUri_Landroid_net_Uri_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
    {
        var instance = GetObject<MDGifView>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        var uri = GetObject<Android.Net.Uri>(native_p0, JniHandleOwnership.DoNotTransfer);
        instance.SetGifImageUri(uri);
    }

    /// <summary>
    /// Calls the Java method virtually, so a Java-side override runs too; a null p0 is sent as a
    /// Java null.
    /// </summary>
    [Register("setGifImageUri", "(Landroid/net/Uri;)V", "GetSetGifImageUri_Landroid_net_Uri_Handler")]
    public virtual unsafe void SetGifImageUri(Android.Net.Uri p0)
    {
        try
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod("setGifImageUri.(Landroid/net/Uri;)V", this, args);
        }
        finally
        {
            // Keeps the Uri peer alive until Java has finished with its handle.
            GC.KeepAlive(p0);
        }
    }
}
