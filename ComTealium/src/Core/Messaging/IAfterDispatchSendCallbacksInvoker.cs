/*
 * Wraps a Java object implementing the after-dispatch callbacks so managed code can call
 * onEvaluateJavascript and sendRemoteCommand on it, and routes calls from Java into a managed
 * implementation. Construction validates the handle and captures a global reference to its runtime
 * class. Each outgoing method looks up its JNI method ID once against that class and calls it on
 * Handle. Incoming calls arrive at the static n_ methods through cached delegates and are
 * forwarded to the managed interface methods.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/AfterDispatchSendCallbacks", DoNotGenerateAcw=true)]
	internal class IAfterDispatchSendCallbacksInvoker : global::Java.Lang.Object, IAfterDispatchSendCallbacks {
		/// <summary>
		/// Bound to the Java interface name; java_class_ref is therefore the interface type that
		/// Validate checks against.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/AfterDispatchSendCallbacks", typeof (IAfterDispatchSendCallbacksInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;

		public static new global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Checked before the base constructor binds the handle; a non-implementing object
			// raises InvalidCastException with its real Java class name.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.AfterDispatchSendCallbacks"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Frees the global class reference once and zeroes it, so repeated disposal does not
			// delete it twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IAfterDispatchSendCallbacksInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The class reference is made global because method ID lookups happen in later calls,
			// and the temporary local reference is released right away.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_onEvaluateJavascript_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnEvaluateJavascript_Ljava_lang_String_Handler ()
		{
			// Builds the marshalling delegate on first use and caches it in a static shared by all
			// instances.
			if (cb_onEvaluateJavascript_Ljava_lang_String_ == null)
				cb_onEvaluateJavascript_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnEvaluateJavascript_Ljava_lang_String_);
			return cb_onEvaluateJavascript_Ljava_lang_String_;
		}

		static void n_OnEvaluateJavascript_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_js)
		{
			global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Copies the Java string into a managed string, or null for a null reference. The
			// caller keeps ownership of native_js.
			string? js = Android.Runtime.JNIEnv.GetString (native_js, JniHandleOwnership.DoNotTransfer);
			__this.OnEvaluateJavascript (js);
		}
#pragma warning restore 0169

		IntPtr id_onEvaluateJavascript_Ljava_lang_String_;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "Implementation of 'onEvaluateJavascript'")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "Implementation of 'onEvaluateJavascript'")]
		public unsafe void OnEvaluateJavascript (string? js)
		{
			// "(Ljava/lang/String;)V" means one String argument and a void return.
			if (id_onEvaluateJavascript_Ljava_lang_String_ == IntPtr.Zero)
				id_onEvaluateJavascript_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onEvaluateJavascript", "(Ljava/lang/String;)V");
			// NewString creates a local reference that this method owns, so it is deleted after
			// the call returns.
			IntPtr native_js = JNIEnv.NewString (js);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_js);
			JNIEnv.CallVoidMethod (Handle, id_onEvaluateJavascript_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_js);
		}

		static Delegate? cb_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_;
#pragma warning disable 0169
		static Delegate GetSendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_Handler ()
		{
			// Delegate for sendRemoteCommand, created lazily with the one-object-argument
			// marshaller.
			if (cb_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_ == null)
				cb_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_);
			return cb_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_;
		}

		static void n_SendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_ (IntPtr jnienv, IntPtr native__this, IntPtr native_request)
		{
			global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The request peer is resolved without taking ownership of the Java reference before
			// being handed to the managed implementation.
			global::Com.Tealium.Remotecommands.RemoteCommandRequest? request = global::Java.Lang.Object.GetObject<global::Com.Tealium.Remotecommands.RemoteCommandRequest> (native_request, JniHandleOwnership.DoNotTransfer)!;
			__this.SendRemoteCommand (request);
		}
#pragma warning restore 0169

		IntPtr id_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "Implementation of 'sendRemoteCommand'")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "Implementation of 'sendRemoteCommand'")]
		public unsafe void SendRemoteCommand (global::Com.Tealium.Remotecommands.RemoteCommandRequest? request)
		{
			if (id_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_ == IntPtr.Zero)
				id_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_ = JNIEnv.GetMethodID (class_ref, "sendRemoteCommand", "(Lcom/tealium/remotecommands/RemoteCommandRequest;)V");
			JValue* __args = stackalloc JValue [1];
			// A null request is sent as a null Java reference.
			__args [0] = new JValue (request == null ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
			JNIEnv.CallVoidMethod (Handle, id_sendRemoteCommand_Lcom_tealium_remotecommands_RemoteCommandRequest_, __args);
		}

	}

}
