/*
 * Gives managed code a view of a Java object that holds two long timestamps, a string engagement
 * id, an MDEngagementType and an MDCustomInterceptPayload. An instance either wraps a Java
 * reference the runtime hands over, or is built by the protected five-argument constructor, which
 * allocates and initializes the Java object through JNI. Each property calls the matching Java
 * getter through the shared _members table, which caches the class and method IDs under
 * name-and-signature keys. Each property also has a static delegate and an n_ callback, so Java
 * calls to that getter can reach an override in a managed subclass.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk;

/// <summary>
/// Binds to the Java class com.obvetra.digital.mobilesdk.MDCustomInterceptListenerData without
/// emitting a Java wrapper. Unlike the payload, it does not implement Serializable.
/// </summary>
[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDCustomInterceptListenerData", DoNotGenerateAcw=true)]
public class MDCustomInterceptListenerData : global::Java.Lang.Object {

	/// <summary>
	/// One table per type holds the Java class reference and the cached method IDs. Every property,
	/// constructor and threshold override below reads from it, so the class path string must match
	/// the registered Java name.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDCustomInterceptListenerData", typeof (MDCustomInterceptListenerData));

	internal static new IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// ThresholdClass and ThresholdType report the bound Java class and its managed type from
	/// _members. The runtime uses them to tell this binding type apart from managed subclasses when
	/// it dispatches calls.
	/// </summary>
	protected override IntPtr ThresholdClass {
		get { return _members.JniPeerType.PeerReference.Handle; }
	}

	protected override global::System.Type ThresholdType {
		get { return _members.ManagedPeerType; }
	}

	/// <summary>
	/// The runtime uses this constructor to wrap a Java instance that already exists. The transfer
	/// argument says whether this peer takes over the incoming reference or leaves it with the
	/// caller.
	/// </summary>
	protected MDCustomInterceptListenerData (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath constructor reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptListenerData']/constructor[@name='MDCustomInterceptListenerData' and count(parameter)=5 and parameter[1][@type='long'] and parameter[2][@type='long'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='com.obvetra.digital.mobilesdk.MDEngagementType'] and parameter[5][@type='com.obvetra.digital.mobilesdk.MDCustomInterceptPayload']]"
	[Register (".ctor", "(JJLjava/lang/String;Lcom/obvetra/digital/mobilesdk/MDEngagementType;Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;)V", "")]
	protected unsafe MDCustomInterceptListenerData (long p0, long p1, string? p2, global::Obvetra.Digital.Mobilesdk.MDEngagementType? p3, global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload? p4) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
	{
		// A non-zero Handle means the Java object was already created and bound to this peer
		// before the body ran, for example when Java instantiates a managed subclass. In that case
		// a second Java object is not created.
		if (Handle != IntPtr.Zero)
			return;

		// p2 becomes a local Java string reference, which the finally block deletes after the call
		// returns. A null p2 gives a null reference.
		IntPtr native_p2 = JNIEnv.NewString (p2);
		try {
			// The five argument slots live on the stack and must follow the order and types of the
			// Java signature (J, J, String, MDEngagementType, MDCustomInterceptPayload), or the
			// constructor lookup will not match.
			JniArgumentValue* __args = stackalloc JniArgumentValue [5];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			__args [2] = new JniArgumentValue (native_p2);
			// A null p3 or p4 is passed as a null Java reference instead of being dereferenced.
			__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
			__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
			// StartCreateInstance allocates the Java object, and SetHandle binds it to this peer
			// and takes over the local reference. Both happen before FinishCreateInstance runs the
			// Java constructor, so any callback that constructor makes into a managed override
			// already finds this peer.
			var __r = _members.InstanceMethods.StartCreateInstance ("(JJLjava/lang/String;Lcom/obvetra/digital/mobilesdk/MDEngagementType;Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;)V", GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(JJLjava/lang/String;Lcom/obvetra/digital/mobilesdk/MDEngagementType;Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;)V", this, __args);
		} finally {
			JNIEnv.DeleteLocalRef (native_p2);
			// Keeps p3 and p4 reachable until the JNI call has finished, because only their raw
			// handles were placed in the argument array.
			global::System.GC.KeepAlive (p3);
			global::System.GC.KeepAlive (p4);
		}
	}

	/// <summary>
	/// This delegate is built on first request by GetGetCustomInterceptPayloadHandler. The getter's
	/// Register attribute names that handler, so the runtime can route Java calls to a managed
	/// override.
	/// </summary>
	static Delegate? cb_getCustomInterceptPayload;
#pragma warning disable 0169
	static Delegate GetGetCustomInterceptPayloadHandler ()
	{
		if (cb_getCustomInterceptPayload == null)
			cb_getCustomInterceptPayload = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCustomInterceptPayload);
		return cb_getCustomInterceptPayload;
	}

	/// <summary>
	/// The this reference belongs to the JNI caller, so it is looked up with DoNotTransfer. The
	/// property result goes back as a new local reference that Java takes over.
	/// </summary>
	static IntPtr n_GetCustomInterceptPayload (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.CustomInterceptPayload);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptListenerData']/method[@name='getCustomInterceptPayload' and count(parameter)=0]"
	public virtual unsafe global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload? CustomInterceptPayload {
		[Register ("getCustomInterceptPayload", "()Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;", "GetGetCustomInterceptPayloadHandler")]
		get {
			const string __id = "getCustomInterceptPayload.()Lcom/obvetra/digital/mobilesdk/MDCustomInterceptPayload;";

			// GetObject takes over the local reference returned by the Java getter, and gives null
			// when Java returns null.
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptPayload> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	/// <summary>
	/// Follows the same lazy delegate-and-callback pattern, except that n_GetEngagementId hands the
	/// managed string back to Java as a new Java string.
	/// </summary>
	static Delegate? cb_getEngagementId;
#pragma warning disable 0169
	static Delegate GetGetEngagementIdHandler ()
	{
		if (cb_getEngagementId == null)
			cb_getEngagementId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetEngagementId);
		return cb_getEngagementId;
	}

	static IntPtr n_GetEngagementId (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.EngagementId);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptListenerData']/method[@name='getEngagementId' and count(parameter)=0]"
	public virtual unsafe string? EngagementId {
		[Register ("getEngagementId", "()Ljava/lang/String;", "GetGetEngagementIdHandler")]
		get {
			const string __id = "getEngagementId.()Ljava/lang/String;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// GetString converts the Java string and frees its local reference. A null Java result
			// becomes a null string.
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate? cb_getEngagementType;
#pragma warning disable 0169
	static Delegate GetGetEngagementTypeHandler ()
	{
		if (cb_getEngagementType == null)
			cb_getEngagementType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetEngagementType);
		return cb_getEngagementType;
	}

	static IntPtr n_GetEngagementType (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.EngagementType);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptListenerData']/method[@name='getEngagementType' and count(parameter)=0]"
	public virtual unsafe global::Obvetra.Digital.Mobilesdk.MDEngagementType? EngagementType {
		[Register ("getEngagementType", "()Lcom/obvetra/digital/mobilesdk/MDEngagementType;", "GetGetEngagementTypeHandler")]
		get {
			const string __id = "getEngagementType.()Lcom/obvetra/digital/mobilesdk/MDEngagementType;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDEngagementType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	/// <summary>
	/// Both timestamp getters use the _JniMarshal_PP_J shape and return a Java long directly, so
	/// neither side creates or frees a reference.
	/// </summary>
	static Delegate? cb_getFormPreloadTimestamp;
#pragma warning disable 0169
	static Delegate GetGetFormPreloadTimestampHandler ()
	{
		if (cb_getFormPreloadTimestamp == null)
			cb_getFormPreloadTimestamp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetFormPreloadTimestamp);
		return cb_getFormPreloadTimestamp;
	}

	static long n_GetFormPreloadTimestamp (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.FormPreloadTimestamp;
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptListenerData']/method[@name='getFormPreloadTimestamp' and count(parameter)=0]"
	public virtual unsafe long FormPreloadTimestamp {
		[Register ("getFormPreloadTimestamp", "()J", "GetGetFormPreloadTimestampHandler")]
		get {
			const string __id = "getFormPreloadTimestamp.()J";

			// InvokeVirtualInt64Method returns the primitive value itself, so unlike the object
			// getters there is no handle to take over.
			var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
			return __rm;
		}
	}

	static Delegate? cb_getTargetingEvaluationTimestamp;
#pragma warning disable 0169
	static Delegate GetGetTargetingEvaluationTimestampHandler ()
	{
		if (cb_getTargetingEvaluationTimestamp == null)
			cb_getTargetingEvaluationTimestamp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetTargetingEvaluationTimestamp);
		return cb_getTargetingEvaluationTimestamp;
	}

	static long n_GetTargetingEvaluationTimestamp (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDCustomInterceptListenerData> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.TargetingEvaluationTimestamp;
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDCustomInterceptListenerData']/method[@name='getTargetingEvaluationTimestamp' and count(parameter)=0]"
	public virtual unsafe long TargetingEvaluationTimestamp {
		[Register ("getTargetingEvaluationTimestamp", "()J", "GetGetTargetingEvaluationTimestampHandler")]
		get {
			const string __id = "getTargetingEvaluationTimestamp.()J";

			// Read the same way as FormPreloadTimestamp. The 64-bit value passes through
			// unchanged.
			var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
			return __rm;
		}
	}

}
