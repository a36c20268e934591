/*
 * Exposes a Java class that extends BaseFormCommunicator as a managed peer, so C# code can call
 * its preview check and its feedback-sending method, and a managed subclass can override both.
 * Calls from C# go out through the shared _members table, which finds each Java method by its name
 * and JNI signature. Calls from Java come in through the static n_ methods, which the runtime
 * reaches through the handler names given in the Register attributes. The only constructor wraps a
 * Java object that already exists.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Inflater = Android.Views.LayoutInflater;
using Java.Interop;
using System;
using Debug = System.Diagnostics.Debug;
using Object = Java.Lang.Object;
using String = System.String;

namespace Obvetra.Digital.Mobilesdk;


// Metadata.xml XPath class reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormCommunicatorPreviews']"
[global::Android.Runtime.Register("com/obvetra/digital/mobilesdk/FormCommunicatorPreviews", DoNotGenerateAcw=true)]
public partial class FormCommunicatorPreviews : global::Obvetra.Digital.Mobilesdk.BaseFormCommunicator {
	/// <summary>
	/// Lookup table for this Java class. Every member below finds its Java counterpart here by a
	/// name-and-signature string, so those strings must match the Java declarations exactly.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/FormCommunicatorPreviews", typeof (FormCommunicatorPreviews));

	/// <summary>
	/// JNI class handle taken from _members. It hides the base class's class_ref so this type
	/// reports its own Java class.
	/// </summary>
	internal new static IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	/// <summary>
	/// Hands _members to the base Java.Lang.Object machinery, so lookups made through the base
	/// class resolve against this Java class.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// ThresholdClass and ThresholdType name the Java class and the managed type that declare these
	/// bindings. The runtime uses them to tell a plain wrapper apart from a managed subclass when
	/// it chooses how to dispatch a call.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	protected override IntPtr ThresholdClass {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	protected override global::System.Type ThresholdType {
		get {
			return _members.ManagedPeerType;
		}
	}

	/// <summary>
	/// Wraps an existing Java object. The transfer value says whether this peer takes over the
	/// given JNI reference or leaves it with the caller.
	/// </summary>
	protected FormCommunicatorPreviews (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	/// <summary>
	/// Built on the first request and returned on later ones, so Java callbacks into isPreviewApp
	/// reuse a single marshalling wrapper.
	/// </summary>
	static Delegate cb_isPreviewApp;
	static Delegate GetIsPreviewAppHandler ()
	{
		if (cb_isPreviewApp == null)
			cb_isPreviewApp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsPreviewApp);
		return cb_isPreviewApp;
	}

	/// <summary>
	/// Entry point when Java calls isPreviewApp on an object that has a managed peer. It finds the
	/// peer without taking ownership of the caller's reference, then reads the property, so a
	/// managed override supplies the answer.
	/// </summary>
	static bool n_IsPreviewApp (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormCommunicatorPreviews __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormCommunicatorPreviews> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.IsPreviewApp;
	}

	protected override unsafe bool IsPreviewApp {
		[Register ("isPreviewApp", "()Z", "GetIsPreviewAppHandler")]
		get {
			return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isPreviewApp.()Z", this, null);
		}
	}

	static Delegate cb_sendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_;
	static Delegate GetSendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_Handler ()
	{
		if (cb_sendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_ == null)
			cb_sendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_);
		return cb_sendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_;
	}

	/// <summary>
	/// Java-to-managed entry for sendFeedbackPayloadAndUpdateRatingCollectors. A null Java argument
	/// arrives as a null JSONObject and is passed on unchanged.
	/// </summary>
	static void n_SendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		global::Obvetra.Digital.Mobilesdk.FormCommunicatorPreviews __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormCommunicatorPreviews> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		global::Org.Json.JSONObject? p0 = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_p0, JniHandleOwnership.DoNotTransfer);
		__this.SendFeedbackPayloadAndUpdateRatingCollectors (p0);
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("sendFeedbackPayloadAndUpdateRatingCollectors", "(Lorg/json/JSONObject;)V", "GetSendFeedbackPayloadAndUpdateRatingCollectors_Lorg_json_JSONObject_Handler")]
	protected virtual unsafe void SendFeedbackPayloadAndUpdateRatingCollectors (global::Org.Json.JSONObject? p0)
	{
		const string __id = "sendFeedbackPayloadAndUpdateRatingCollectors.(Lorg/json/JSONObject;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null payload is sent to Java as a null reference (IntPtr.Zero).
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Keeps the payload wrapper reachable until the Java call returns, so its handle
			// cannot be released while Java is still using it.
			GC.KeepAlive (p0);
		}
	}

}
