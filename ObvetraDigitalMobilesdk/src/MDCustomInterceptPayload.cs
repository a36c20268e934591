/*
 * Wraps a Java payload object that is Serializable and exposes five text strings plus a JSON form
 * of the object. The public constructor builds a new Java payload from an existing one by passing
 * that object's handle to the Java constructor. The runtime uses the protected constructor to wrap
 * payloads returned from Java, such as MDCustomInterceptListenerData.CustomInterceptPayload. Each
 * string property calls its Java getter through the shared _members table, then converts the
 * returned Java string and frees its local reference. Every getter, and ToJsonString, is paired
 * with a lazily built delegate and n_ callback, so Java calls can reach overrides in managed
 * subclasses.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk;

/// <summary>
/// Binds to the existing Java class com.obvetra.digital.mobilesdk.MDCustomInterceptPayload.
/// DoNotGenerateAcw means no Java wrapper class is emitted for this type, so the Java class must
/// come from the linked library.
/// </summary>
[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDCustomInterceptPayload", DoNotGenerateAcw=true)]
public class MDCustomInterceptPayload : global::Java.Lang.Object, global::Java.IO.ISerializable {

	/// <summary>
	/// Holds this type's Java class reference and caches method IDs keyed by name and signature.
	/// All members below look methods up through it.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDCustomInterceptPayload", typeof (MDCustomInterceptPayload));

	internal static new IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// These report the bound class and managed type. The runtime uses them to tell this binding
	/// type apart from managed subclasses when dispatching.
	/// </summary>
	protected override IntPtr ThresholdClass {
		get { return _members.JniPeerType.PeerReference.Handle; }
	}

	protected override global::System.Type ThresholdType {
		get { return _members.ManagedPeerType; }
	}

	/// <summary>
	/// The runtime uses this constructor to wrap a Java payload that already exists. transfer
	/// decides whether this peer takes over the incoming reference.
	/// </summary>
	protected MDCustomInterceptPayload (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/constructor[@name='MDCustomInterceptPayload' and count(parameter)=1 and parameter[1][@type='com.obvetra.digital.mobilesdk.MDCustomInterceptPayload']]"
	[Register (".ctor", "(Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;)V", "")]
	public unsafe MDCustomInterceptPayload (global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload? p0) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
	{
		// A peer already bound to a Java object, as when Java creates a managed subclass, skips
		// creating another one.
		if (Handle != IntPtr.Zero)
			return;

		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null p0 is passed to the Java constructor as a null reference.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// The handle is bound to this peer before FinishCreateInstance runs the Java
			// constructor, so callbacks made during construction already find this peer.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;)V", GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;)V", this, __args);
		} finally {
			// Keeps p0 reachable until the JNI call ends, because only its raw handle sits in the
			// argument array.
			global::System.GC.KeepAlive (p0);
		}
	}

	/// <summary>
	/// Built on first request, then reused. The Register attribute on DeclineText names
	/// GetGetDeclineTextHandler, so Java calls can reach a managed override.
	/// </summary>
	static Delegate? cb_getDeclineText;
#pragma warning disable 0169
	static Delegate GetGetDeclineTextHandler ()
	{
		if (cb_getDeclineText == null)
			cb_getDeclineText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDeclineText);
		return cb_getDeclineText;
	}

	/// <summary>
	/// The this reference stays owned by the JNI caller (DoNotTransfer). NewString returns a new
	/// local Java string that Java takes over.
	/// </summary>
	static IntPtr n_GetDeclineText (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.DeclineText);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/method[@name='getDeclineText' and count(parameter)=0]"
	public virtual unsafe string? DeclineText {
		[Register ("getDeclineText", "()Ljava/lang/String;", "GetGetDeclineTextHandler")]
		get {
			const string __id = "getDeclineText.()Ljava/lang/String;";

			// GetString converts the result and frees the local reference, so a null Java string
			// gives null.
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	/// <summary>
	/// DeferText, ProvideFeedbackText, SubtitleText and TitleText repeat the same delegate,
	/// callback and getter pattern, each with its own Java method.
	/// </summary>
	static Delegate? cb_getDeferText;
#pragma warning disable 0169
	static Delegate GetGetDeferTextHandler ()
	{
		if (cb_getDeferText == null)
			cb_getDeferText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDeferText);
		return cb_getDeferText;
	}

	static IntPtr n_GetDeferText (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.DeferText);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/method[@name='getDeferText' and count(parameter)=0]"
	public virtual unsafe string? DeferText {
		[Register ("getDeferText", "()Ljava/lang/String;", "GetGetDeferTextHandler")]
		get {
			const string __id = "getDeferText.()Ljava/lang/String;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate? cb_getProvideFeedbackText;
#pragma warning disable 0169
	static Delegate GetGetProvideFeedbackTextHandler ()
	{
		if (cb_getProvideFeedbackText == null)
			cb_getProvideFeedbackText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetProvideFeedbackText);
		return cb_getProvideFeedbackText;
	}

	static IntPtr n_GetProvideFeedbackText (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.ProvideFeedbackText);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/method[@name='getProvideFeedbackText' and count(parameter)=0]"
	public virtual unsafe string? ProvideFeedbackText {
		[Register ("getProvideFeedbackText", "()Ljava/lang/String;", "GetGetProvideFeedbackTextHandler")]
		get {
			const string __id = "getProvideFeedbackText.()Ljava/lang/String;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate? cb_getSubtitleText;
#pragma warning disable 0169
	static Delegate GetGetSubtitleTextHandler ()
	{
		if (cb_getSubtitleText == null)
			cb_getSubtitleText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSubtitleText);
		return cb_getSubtitleText;
	}

	static IntPtr n_GetSubtitleText (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.SubtitleText);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/method[@name='getSubtitleText' and count(parameter)=0]"
	public virtual unsafe string? SubtitleText {
		[Register ("getSubtitleText", "()Ljava/lang/String;", "GetGetSubtitleTextHandler")]
		get {
			const string __id = "getSubtitleText.()Ljava/lang/String;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate? cb_getTitleText;
#pragma warning disable 0169
	static Delegate GetGetTitleTextHandler ()
	{
		if (cb_getTitleText == null)
			cb_getTitleText = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetTitleText);
		return cb_getTitleText;
	}

	static IntPtr n_GetTitleText (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.TitleText);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/method[@name='getTitleText' and count(parameter)=0]"
	public virtual unsafe string? TitleText {
		[Register ("getTitleText", "()Ljava/lang/String;", "GetGetTitleTextHandler")]
		get {
			const string __id = "getTitleText.()Ljava/lang/String;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	/// <summary>
	/// Serves toJsonString the same way, letting Java calls reach a subclass override even though
	/// the managed method is protected.
	/// </summary>
	static Delegate? cb_toJsonString;
#pragma warning disable 0169
	static Delegate GetToJsonStringHandler ()
	{
		if (cb_toJsonString == null)
			cb_toJsonString = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ToJsonString);
		return cb_toJsonString;
	}

	static IntPtr n_ToJsonString (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.ToJsonString ());
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptPayload']/method[@name='toJsonString' and count(parameter)=0]"
	[Register ("toJsonString", "()Ljava/lang/String;", "GetToJsonStringHandler")]
	protected virtual unsafe string? ToJsonString ()
	{
		// The method is protected, so only subclasses call it from managed code. It returns the
		// string that the Java toJsonString produces, converted and with its local reference
		// freed.
		const string __id = "toJsonString.()Ljava/lang/String;";

		var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
		return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
	}

}
