/*
 * Lets managed code call a Java object that implements
 * com/tealium/core/messaging/RemoteCommandListener, and lets Java call into a managed
 * implementation of the same interface. The constructor checks the handle, then keeps a global
 * reference to the object's runtime class. Each outgoing call looks up its method ID on that class
 * the first time, caches it on the instance, packs the arguments into a stack-allocated JValue
 * array and makes a void JNI call. Each incoming callback turns raw handles back into managed
 * objects and forwards the call. Dispose releases the class reference before base disposal.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/RemoteCommandListener", DoNotGenerateAcw=true)]
	internal class IRemoteCommandListenerInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Messaging.IRemoteCommandListener {

		/// <summary>
		/// The registered interface class, read from _members; Validate uses it for the instance
		/// check, while class_ref holds the object's concrete class.
		/// </summary>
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

		/// <summary>
		/// Global reference to the wrapped object's runtime class, set in the constructor and
		/// cleared in Dispose; both outgoing methods look up their method IDs on it.
		/// </summary>
		IntPtr class_ref;

		public static new IRemoteCommandListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IRemoteCommandListener> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base-constructor call, so a handle that does not implement the interface
		/// throws InvalidCastException, naming both class names, before the base constructor runs.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.RemoteCommandListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing after the delete means a second Dispose finds IntPtr.Zero and skips the
			// delete, so the same global reference is never freed twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IRemoteCommandListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that lasts only for the current JNI frame,
			// so it is promoted to a global one and the local is deleted at once to keep the local
			// reference table from filling.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Built on the first request for the handler and reused by every later request.
		/// </summary>
		static Delegate cb_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_;
#pragma warning disable 0169
		/// <summary>
		/// The _JniMarshal_PPL_V cast fixes the native shape: environment pointer, receiver
		/// pointer, one object reference, void return.
		/// </summary>
		static Delegate GetOnProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_Handler ()
		{
			if (cb_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_ == null)
				cb_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_);
			return cb_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_;
		}

		/// <summary>
		/// Java calls this. Both handles are borrowed with DoNotTransfer, so the JNI references
		/// stay owned by the Java caller and are not released here.
		/// </summary>
		static void n_OnProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			global::Com.Tealium.Core.Messaging.IRemoteCommandListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IRemoteCommandListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Dispatcher.IDispatch? dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer)!;
			__this.OnProcessRemoteCommand (dispatch);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache; zero means the lookup has not happened yet.
		/// </summary>
		IntPtr id_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_;
		public unsafe void OnProcessRemoteCommand (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			if (id_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_ == IntPtr.Zero)
				id_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_ = JNIEnv.GetMethodID (class_ref, "onProcessRemoteCommand", "(Lcom/tealium/dispatcher/Dispatch;)V");
			JValue* __args = stackalloc JValue [1];
			// A null dispatch becomes a null Java reference (IntPtr.Zero); otherwise the existing
			// handle is passed as is.
			__args [0] = new JValue (dispatch == null ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onProcessRemoteCommand_Lcom_tealium_dispatcher_Dispatch_, __args);
		}

		static Delegate cb_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_;
#pragma warning disable 0169
		static Delegate GetOnRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_Handler ()
		{
			if (cb_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_ == null)
				cb_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_);
			return cb_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_;
		}

		/// <summary>
		/// Same borrowed-handle pattern as the dispatch callback, with a RemoteCommandRequest as
		/// the argument.
		/// </summary>
		static void n_OnRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_ (IntPtr jnienv, IntPtr native__this, IntPtr native_request)
		{
			global::Com.Tealium.Core.Messaging.IRemoteCommandListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IRemoteCommandListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Remotecommands.RemoteCommandRequest? request = global::Java.Lang.Object.GetObject<global::Com.Tealium.Remotecommands.RemoteCommandRequest> (native_request, JniHandleOwnership.DoNotTransfer)!;
			__this.OnRemoteCommandSend (request);
		}
#pragma warning restore 0169

		IntPtr id_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_;
		public unsafe void OnRemoteCommandSend (global::Com.Tealium.Remotecommands.RemoteCommandRequest? request)
		{
			if (id_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_ == IntPtr.Zero)
				id_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_ = JNIEnv.GetMethodID (class_ref, "onRemoteCommandSend", "(Lcom/tealium/remotecommands/RemoteCommandRequest;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (request == null ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onRemoteCommandSend_Lcom_tealium_remotecommands_RemoteCommandRequest_, __args);
		}

		/// <summary>
		/// Ties the Java interface name to this type; java_class_ref, JniPeerMembers and
		/// ThresholdType all read from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/RemoteCommandListener", typeof (IRemoteCommandListenerInvoker));
	}
}
